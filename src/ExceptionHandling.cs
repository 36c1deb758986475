/*
 * Connects managed exceptions to native callbacks. Initialize stores a handler and a logger in
 * static fields and registers HandleException with the engine, after which exceptions are passed
 * out as handle-table entries. RaiseException creates exceptions from native requests, and
 * GetExceptionDescription turns a handle back into text fields. LogException is used across the
 * bridge and does nothing until Initialize has supplied a logger.
 */
using System;
using System.Security;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;

using BridgeInterface;
using UnityEngine;

namespace WinRTBridge
{
	public sealed class ExceptionHandling : IExceptionHandling 
	{
        static ExceptionHandler _exceptionHandler;
        static ExceptionLogger _exceptionLogger;

        #region IExceptionHandling members
        public void Initialize(ExceptionHandler handler, ExceptionLogger logger)
        {
            _exceptionHandler = handler;
            _exceptionLogger = logger;

            MonoBehaviour.SetupFastCallExceptionHandler(new UnityEngineInternal.FastCallExceptionHandler(HandleException));
        }

        public void RaiseException(Int32 exceptionType, String exceptionMessage)
        {
            // Type 0 maps to UnityException; every other value throws a plain Exception.
            if (exceptionType == 0)
                throw new UnityException(exceptionMessage);
            throw new Exception(exceptionMessage);
        }

        public BridgeInterface.ExceptionDescription GetExceptionDescription(Int64 handleId)
        {
            BridgeInterface.ExceptionDescription retVal = new BridgeInterface.ExceptionDescription();
            object exceptionObj = GCHandledObjects.GCHandleToObject(handleId);
            // The defaults are set before the cast, so a handle to something other than an
            // Exception still yields a description with this placeholder condition and the current
            // stack.
            retVal.condition = "<Exception occured while getting exception description.>";
            retVal.strippedStacktrace = retVal.stacktrace = InternalUtils.GetStackTrace();
            retVal.errorNum = 0;
            retVal.file = "<Unknown>";
            retVal.line = 0;

            try
            {
                Exception ex = (Exception)exceptionObj;
                // For example, an InvalidOperationException with message "bad state" gives
                // "InvalidOperationException: bad state".
                retVal.condition = ex.GetType().Name + ": " + ex.Message;
                retVal.stacktrace = ex.StackTrace ?? "";
                if (string.IsNullOrEmpty(retVal.stacktrace))
                {
                    retVal.stacktrace = InternalUtils.GetStackTrace();
                }

                retVal.strippedStacktrace = retVal.stacktrace;
            }
            catch (Exception ex)
            {
                LogException(ex, "GetExceptionDescription(" + handleId + ")");
            }

            return retVal;
        }
        #endregion

        static void HandleException(Exception ex)
        {
            // Before Initialize, or for a null exception, nothing is reported.
            if (_exceptionHandler == null || ex == null)
                return;

            // The exception is entered without retain, so its id lasts only until FreeHandles has
            // swept it twice with its count still at one.
            long exHandle = GCHandledObjects.ObjectToGCHandle(ex);
            _exceptionHandler(exHandle);
        }

        internal static void LogException(Exception ex, string additionalInfo = null)
        {
            if (_exceptionLogger == null || ex == null)
            {
                return;
            }

            long exHandle = GCHandledObjects.ObjectToGCHandle(ex);
            string stackTrace = ex.StackTrace;
            if (string.IsNullOrEmpty(stackTrace))
            {
                stackTrace = InternalUtils.GetStackTrace();
            }

            // Produces one labelled line per field, and a missing inner exception or additional
            // info shows as "<No Data>".
            var message = string.Format("Exception: {0}\n" +
                                    "Type: {1}\n" +
                                    "Module: {2}\n" +
                                    "InnerException: {3}\n" +
                                    "AdditionalInfo:{4}\n" +
                                    "{5}",
                ex.Message, ex.GetType().FullName, ex.Source, ex.InnerException != null ? ex.InnerException.Message : "<No Data>", (additionalInfo != null ? additionalInfo : "<No Data>"), stackTrace);

            _exceptionLogger(exHandle, message);
        }
	}
}
