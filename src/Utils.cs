/*
 * Implements IUtils for the host: it loads assemblies from a line-separated list, hands GUIContent
 * fields to native callbacks, compares objects behind GC handles, wraps System.GC calls, and
 * toggles the serialization-callback flag on the installed remapper. The static ThrowNew helpers
 * do not throw. Each builds an exception and returns a retained GC handle to it. Callers receive a
 * long handle or value and read LoadAssembliesError when loading returns 0.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Security;
using BridgeInterface;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using Object = UnityEngine.Object;

namespace WinRTBridge
{
    public sealed class Utils : IUtils
    {
        public long LoadAssemblies(string assemblies)
        {
            // This runs before the try, so the calling thread is marked as main even when loading
            // fails.
            InternalUtils.SetThisThreadAsMain();
            try
            {
                // Splitting on both '\n' and '\r' with RemoveEmptyEntries handles either line
                // ending. For example, "A.dll\r\nB.dll\r\n" yields just "A.dll" and "B.dll".
                return (long)AssemblyProvider.LoadAssemblies(assemblies.Split(new char[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries));
            }
            catch (Exception e)
            {
                // The exception is kept as text, and 0 tells the caller to read
                // LoadAssembliesError.
                LoadAssembliesError = "Failed to load assemblies:" + Environment.NewLine + e;
                return 0;
            }
        }

        /// <summary>
        /// Set only on failure and never cleared here, so after a later success it still holds the
        /// last failure message.
        /// </summary>
        public string LoadAssembliesError { get; private set; }

        public void ScriptingGUIContentToTempNative(object content, ScriptingGUIContentToTempNativeDelegate callback)
        {
            var c = (GUIContent)content;
            // A null text becomes the literal "(Null)"; tooltip and image are passed through
            // unchanged.
            callback(c.text == null ? "(Null)" : c.text, c.tooltip, c.image);
        }

        public void ScriptingGUIContentToTempNativeGC(long content, ScriptingGUIContentToTempNativeDelegateGC callback)
        {
            // The GUIContent comes from a GC handle, and its image goes back as a new handle, not
            // as the object.
            var c = (GUIContent)GCHandledObjects.GCHandleToObject(content);
            callback(c.text == null ? "(Null)" : c.text, c.tooltip, GCHandledObjects.ObjectToGCHandle(c.image));
        }

        public bool CompareObjects(long a, long b)
        {
            // Both handles are resolved to their objects before comparing, so two different
            // handles to one object compare as equal.
            return GCHandledObjects.GCHandleToObject(a) == GCHandledObjects.GCHandleToObject(b);
        }

        public int GCMaxGeneration()
        {
            return GC.MaxGeneration;
        }
        public void GCCollect(int maxGeneration)
        {
            GC.Collect(maxGeneration);
        }
        public void GCWaitForPendingFinalizers()
        {
            GC.WaitForPendingFinalizers();
        }
        public long GCGetTotalMemory(bool forceFullCollection)
        {
            return GC.GetTotalMemory(forceFullCollection);
        }
        /// <summary>
        /// Both GUI and Event root cleanups run, in that order.
        /// </summary>
        public void CleanUnityRootObjects()
        {
            UnityEngine.GUI.CleanupRoots();
            UnityEngine.Event.CleanupRoots();
        }

        /// <summary>
        /// Reads false and ignores writes when no remapper is installed. Otherwise it casts to
        /// SerializationWeaverRemapper, the type WinRTBridge.SetupSerializationRemapper installs.
        /// </summary>
        public bool CanExecuteSerializationCallbacks
        {
            get
            {
                if (PPtrRemapper.Instance == null)
                    return false;
                return ((SerializationWeaverRemapper)PPtrRemapper.Instance).canExecuteSerializationCallbacks;
            }
            set
            {
                if (PPtrRemapper.Instance == null)
                    return;
                ((SerializationWeaverRemapper)PPtrRemapper.Instance).canExecuteSerializationCallbacks = value;
            }
        }

        public static bool IsDebuggerAttached()
        {
            return Debugger.IsAttached;
        }

        /// <summary>
        /// The exception is created but not thrown; the retained handle is returned for the host to
        /// throw, and the same applies to each helper below.
        /// </summary>
        public static long ThrowNewException(string message)
        {
            return GCHandledObjects.ObjectToGCHandleRetain(new Exception(message));
        }

        public static long ThrowNewArgumentException(string message)
        {
            return GCHandledObjects.ObjectToGCHandleRetain(new ArgumentException(message));
        }

        public static long ThrowNewArgumentNullException(string paramName)
        {
            return GCHandledObjects.ObjectToGCHandleRetain(new ArgumentNullException(paramName));
        }

        public static long ThrowNewIndexOutOfRangeException(string message)
        {
            return GCHandledObjects.ObjectToGCHandleRetain(new IndexOutOfRangeException(message));
        }

        public static long ThrowNewInvalidOperationException(string message)
        {
            return GCHandledObjects.ObjectToGCHandleRetain(new InvalidOperationException(message));
        }

        public static long ThrowNewNotImplementedException(string message)
        {
            return GCHandledObjects.ObjectToGCHandleRetain(new NotImplementedException(message));
        }

        public static long ThrowNewNullReferenceException(string message)
        {
            return GCHandledObjects.ObjectToGCHandleRetain(new NullReferenceException(message));
        }

        public static long ThrowNewInvalidCastException(string message)
        {
            return GCHandledObjects.ObjectToGCHandleRetain(new InvalidCastException(message));
        }

        public static long ThrowNewSecurityException(string message)
        {
            return GCHandledObjects.ObjectToGCHandleRetain(new System.Security.SecurityException(message));
        }

        public static long ThrowNewUnityException(string message)
        {
            // UnityException is UnityEngine's exception type; the handling otherwise matches the
            // helpers above.
            return GCHandledObjects.ObjectToGCHandleRetain(new UnityException(message));
        }
    }
}
