/*
 * Builds a table of native-callable function pointers so unmanaged code can call back into managed
 * code to create objects, invoke methods, read and write fields, look up types and raise
 * exceptions. InitializeFunctionTable first finds helper methods by name on a type loaded by
 * reflection from the UnityEngine assembly, and wraps each one in a private delegate type whose
 * signature matches it. It then adds delegates bound directly to static helpers in
 * TypeInformation, TypeInformationGatherer, ObjectInstantiation, ArrayTools and Utils. Finally it
 * writes all forty-two function pointers, in a fixed order, into memory supplied by the caller.
 * The delegates are kept in instance fields, so this object must stay alive for as long as native
 * code uses the table.
 */
using System;
using System.Diagnostics.Contracts;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using UnityEngine;
using BridgeInterface;

#pragma warning disable 1591 // Just disable all doc warnings

namespace WinRTBridge
{
	public sealed class MethodTools : IMethodTools
	{
		/// <summary>
		/// Each delegate whose pointer goes into the table is held in a field of this instance.
		/// Marshal.GetFunctionPointerForDelegate does not keep its delegate alive, so without these
		/// references the garbage collector could reclaim a delegate while native code still holds
		/// its pointer.
		/// </summary>
		private GetUnityTypeDelegate getUnityTypeDelegate;
		private CreateInstanceDelegate createInstanceDelegate;
		private CreateInstanceAndInvokeDefaultConstructorDelegate createInstanceAndInvokeDefaultConstructorDelegate;
		private InvokeDefaultConstructorDelegate invokeDefaultConstructorDelegate;
		private InvokeMethodDelegate invokeMethodDelegate;

		/// <summary>
		/// These seven fields share one delegate type, so every method bound to them must take
		/// (long, long, IntPtr) and return long. Native code tells them apart only by their slot
		/// position.
		/// </summary>
		private InvokeMethodTypeDelegate invokeMethodBooleanDelegate;
		private InvokeMethodTypeDelegate invokeMethodInt32Delegate;
		private InvokeMethodTypeDelegate invokeMethodInt64Delegate;
		private InvokeMethodTypeDelegate invokeMethodSingleDelegate;
		private InvokeMethodTypeDelegate invokeMethodDoubleDelegate;
		private InvokeMethodTypeDelegate invokeMethodStringDelegate;
		private InvokeMethodTypeDelegate invokeMethodClassDelegate;

		/// <summary>
		/// Fields come in get/set pairs for each value kind, except object values, which have only
		/// a setter and pass the value as a long.
		/// </summary>
		private GetFieldBooleanDelegate getFieldBooleanDelegate;
		private SetFieldBooleanDelegate setFieldBooleanDelegate;
		private GetFieldSingleDelegate getFieldSingleDelegate;
		private SetFieldSingleDelegate setFieldSingleDelegate;
		private GetFieldStructDelegate getFieldStructDelegate;
		private SetFieldStructDelegate setFieldStructDelegate;
		private GetFieldInt32Delegate getFieldInt32Delegate;
		private SetFieldInt32Delegate setFieldInt32Delegate;
		private GetFieldInt64Delegate getFieldInt64Delegate;
		private SetFieldInt64Delegate setFieldInt64Delegate;
		private SetFieldObjectDelegate setFieldObjectDelegate;

		/// <summary>
		/// Unlike the fields above, these are bound at compile time to static methods rather than
		/// found by name through reflection.
		/// </summary>
		private GetSystemTypeHandleDelegate getSystemTypeHandleDelegate;
		private GetTypeIdFromObjectDelegate getObjectTypeIdDelegate;
		private GetTypeIdFromObjectDelegate getTypeIdFromSystemTypeDelegate;
		private GatherTypeInformationDelegate gatherTypeInformationDelegate;
        private CreateObjectFromTypeIdDelegate createObjectFromTypeIdDelegate;
        private GetBlittableStructSizeOfDelegate getBlittableStructSizeOfDelegate;
        private FillIListWithObjectsDelegate fillIListWithObjectsDelegate;

		private IsDebuggerAttachedDelegate isDebuggerAttachedDelegate;

		/// <summary>
		/// All ten exception helpers share one signature: they take a message and return a long.
		/// Which exception each one raises depends only on the Utils method it is bound to.
		/// </summary>
		private ThrowNewExceptionDelegate throwNewArgumentExceptionDelegate;
		private ThrowNewExceptionDelegate throwNewArgumentNullExceptionDelegate;
		private ThrowNewExceptionDelegate throwNewExceptionDelegate;
		private ThrowNewExceptionDelegate throwNewIndexOutOfRangeExceptionDelegate;
		private ThrowNewExceptionDelegate throwNewInvalidOperationExceptionDelegate;
		private ThrowNewExceptionDelegate throwNewNotImplementedExceptionDelegate;
		private ThrowNewExceptionDelegate throwNewNullReferenceExceptionDelegate;
		private ThrowNewExceptionDelegate throwNewInvalidCastExceptionDelegate;
		private ThrowNewExceptionDelegate throwNewSecurityExceptionDelegate;
		private ThrowNewExceptionDelegate throwNewUnityExceptionDelegate;

		/// <summary>
		/// This is the last delegate and fills the final table slot, which is the only write that
		/// does not advance the pointer.
		/// </summary>
		private TypeArrayToNativeTypeArrayDelegate typeArrayToNativeTypeArrayDelegate;


		/// <summary>
		/// table is the address of native memory, passed as a long, with room for at least
		/// forty-two pointer-sized slots. Every slot is written. Calling this again rebuilds all
		/// the delegates and overwrites the fields, so delegates from an earlier call are no longer
		/// held by this object.
		/// </summary>
		public unsafe void InitializeFunctionTable (long table)
		{

			// The helper type is looked up by its exact name. If the assembly has no such type,
			// methodUtility is null and the GetTypeInfo call below throws.
			var methodUtility = AssemblyProvider.UnityEngineAssembly.GetType("UnityEngine.Internal.$MethodUtility");
			MethodInfo GetUnityTypeMethod = null;
			MethodInfo CreateInstanceMethod = null;
			MethodInfo CreateInstanceAndInvokeDefaultConstructorMethod = null;
			MethodInfo InvokeDefaultConstructorMethod = null;
			MethodInfo InvokeMethodMethod = null;
			MethodInfo InvokeMethodBooleanMethod = null;
			MethodInfo InvokeMethodInt32Method = null;
			MethodInfo InvokeMethodInt64Method = null;
			MethodInfo InvokeMethodSingleMethod = null;
			MethodInfo InvokeMethodDoubleMethod = null;
			MethodInfo InvokeMethodStringMethod = null;
			MethodInfo InvokeMethodClassMethod = null;
			MethodInfo GetFieldBooleanMethod = null;
			MethodInfo SetFieldBooleanMethod = null;
			MethodInfo GetFieldSingleMethod = null;
			MethodInfo SetFieldSingleMethod = null;
			MethodInfo GetFieldStructMethod = null;
			MethodInfo SetFieldStructMethod = null;
			MethodInfo GetFieldInt32Method = null;
			MethodInfo SetFieldInt32Method = null;
			MethodInfo GetFieldInt64Method = null;
			MethodInfo SetFieldInt64Method = null;
			MethodInfo SetFieldObjectMethod = null;
			// Only methods declared directly on that type are scanned, not inherited ones. If
			// several overloads share a name, the one enumerated last is kept.
			foreach (var method in methodUtility.GetTypeInfo().DeclaredMethods)
			{
				var name = method.Name;
				// Names beginning with '$' are skipped before matching. None of the case labels
				// below starts with that character, so this does not change which methods get
				// picked.
				if (name[0] == '$')
					continue;

				// Names not listed here are ignored. Each match is only recorded here; delegate
				// creation waits until the whole loop has finished.
				switch (name)
				{
					case "GetUnityType":
						GetUnityTypeMethod = method;
						break;
					case "CreateInstance":
						CreateInstanceMethod = method;
						break;
					case "CreateInstanceAndInvokeDefaultConstructor":
						CreateInstanceAndInvokeDefaultConstructorMethod = method;
						break;
					case "InvokeDefaultConstructor":
						InvokeDefaultConstructorMethod = method;
						break;
					case "InvokeMethod":
						InvokeMethodMethod = method;
						break;
					case "InvokeMethodBoolean":
						InvokeMethodBooleanMethod = method;
						break;
					case "InvokeMethodInt32":
						InvokeMethodInt32Method = method;
						break;
					case "InvokeMethodInt64":
						InvokeMethodInt64Method = method;
						break;
					case "InvokeMethodSingle":
						InvokeMethodSingleMethod = method;
						break;
					case "InvokeMethodDouble":
						InvokeMethodDoubleMethod = method;
						break;
					case "InvokeMethodString":
						InvokeMethodStringMethod = method;
						break;
					case "InvokeMethodClass":
						InvokeMethodClassMethod = method;
						break;
					case "GetFieldBoolean":
						GetFieldBooleanMethod = method;
						break;
					case "SetFieldBoolean":
						SetFieldBooleanMethod = method;
						break;
					case "GetFieldSingle":
						GetFieldSingleMethod = method;
						break;
					case "SetFieldSingle":
						SetFieldSingleMethod = method;
						break;
					case "GetFieldStruct":
						GetFieldStructMethod = method;
						break;
					case "SetFieldStruct":
						SetFieldStructMethod = method;
						break;
					case "GetFieldInt32":
						GetFieldInt32Method = method;
						break;
					case "SetFieldInt32":
						SetFieldInt32Method = method;
						break;
					case "GetFieldInt64":
						GetFieldInt64Method = method;
						break;
					case "SetFieldInt64":
						SetFieldInt64Method = method;
						break;
					case "SetFieldObject":
						SetFieldObjectMethod = method;
						break;
				}
			}
			// Every one of the twenty-three locals must be filled by this point, because calling
			// CreateDelegate on a null local throws NullReferenceException. CreateDelegate also
			// throws ArgumentException when a method's signature does not match the delegate type,
			// so a helper's parameters cannot change without a matching change to the delegate
			// declared below.
			this.getUnityTypeDelegate = (GetUnityTypeDelegate)GetUnityTypeMethod.CreateDelegate (typeof(GetUnityTypeDelegate));
			this.createInstanceDelegate = (CreateInstanceDelegate)CreateInstanceMethod.CreateDelegate (typeof(CreateInstanceDelegate));
			this.createInstanceAndInvokeDefaultConstructorDelegate = (CreateInstanceAndInvokeDefaultConstructorDelegate)CreateInstanceAndInvokeDefaultConstructorMethod.CreateDelegate (typeof(CreateInstanceAndInvokeDefaultConstructorDelegate));
			this.invokeDefaultConstructorDelegate = (InvokeDefaultConstructorDelegate)InvokeDefaultConstructorMethod.CreateDelegate (typeof(InvokeDefaultConstructorDelegate));
			this.invokeMethodDelegate = (InvokeMethodDelegate)InvokeMethodMethod.CreateDelegate (typeof(InvokeMethodDelegate));
			// Seven different helper methods are bound to the same delegate type here.
			this.invokeMethodBooleanDelegate = (InvokeMethodTypeDelegate)InvokeMethodBooleanMethod.CreateDelegate (typeof(InvokeMethodTypeDelegate));
			this.invokeMethodInt32Delegate = (InvokeMethodTypeDelegate)InvokeMethodInt32Method.CreateDelegate (typeof(InvokeMethodTypeDelegate));
			this.invokeMethodInt64Delegate = (InvokeMethodTypeDelegate)InvokeMethodInt64Method.CreateDelegate (typeof(InvokeMethodTypeDelegate));
			this.invokeMethodSingleDelegate = (InvokeMethodTypeDelegate)InvokeMethodSingleMethod.CreateDelegate (typeof(InvokeMethodTypeDelegate));
			this.invokeMethodDoubleDelegate = (InvokeMethodTypeDelegate)InvokeMethodDoubleMethod.CreateDelegate (typeof(InvokeMethodTypeDelegate));
			this.invokeMethodStringDelegate = (InvokeMethodTypeDelegate)InvokeMethodStringMethod.CreateDelegate (typeof(InvokeMethodTypeDelegate));
			this.invokeMethodClassDelegate = (InvokeMethodTypeDelegate)InvokeMethodClassMethod.CreateDelegate (typeof(InvokeMethodTypeDelegate));
			this.getFieldBooleanDelegate = (GetFieldBooleanDelegate)GetFieldBooleanMethod.CreateDelegate (typeof(GetFieldBooleanDelegate));
			this.setFieldBooleanDelegate = (SetFieldBooleanDelegate)SetFieldBooleanMethod.CreateDelegate (typeof(SetFieldBooleanDelegate));
			this.getFieldSingleDelegate = (GetFieldSingleDelegate)GetFieldSingleMethod.CreateDelegate (typeof(GetFieldSingleDelegate));
			this.setFieldSingleDelegate = (SetFieldSingleDelegate)SetFieldSingleMethod.CreateDelegate (typeof(SetFieldSingleDelegate));
			this.getFieldStructDelegate = (GetFieldStructDelegate)GetFieldStructMethod.CreateDelegate (typeof(GetFieldStructDelegate));
			this.setFieldStructDelegate = (SetFieldStructDelegate)SetFieldStructMethod.CreateDelegate (typeof(SetFieldStructDelegate));
			this.getFieldInt32Delegate = (GetFieldInt32Delegate)GetFieldInt32Method.CreateDelegate (typeof(GetFieldInt32Delegate));
			this.setFieldInt32Delegate = (SetFieldInt32Delegate)SetFieldInt32Method.CreateDelegate (typeof(SetFieldInt32Delegate));
			this.getFieldInt64Delegate = (GetFieldInt64Delegate)GetFieldInt64Method.CreateDelegate (typeof(GetFieldInt64Delegate));
			this.setFieldInt64Delegate = (SetFieldInt64Delegate)SetFieldInt64Method.CreateDelegate (typeof(SetFieldInt64Delegate));
			this.setFieldObjectDelegate = (SetFieldObjectDelegate)SetFieldObjectMethod.CreateDelegate (typeof(SetFieldObjectDelegate));

			// These method group conversions are checked against the delegate signatures by the
			// compiler, whereas mismatches in the reflected bindings above only show up at run
			// time.
			this.getSystemTypeHandleDelegate = TypeInformation.GetTypeObjectHandleFromTypeId;
			this.getObjectTypeIdDelegate = TypeInformation.GetObjectTypeIdFromObjectHandle;
			this.getTypeIdFromSystemTypeDelegate = TypeInformation.GetTypeIdFromSystemTypeObjectHandle;
			this.gatherTypeInformationDelegate = TypeInformationGatherer.GatherTypeInfo;
            this.createObjectFromTypeIdDelegate = ObjectInstantiation.CreateObjectFromTypeId;
            this.getBlittableStructSizeOfDelegate = TypeInformation.GetBlittableStructSizeOf;
            this.fillIListWithObjectsDelegate = ArrayTools.FillIListWithObjects;

			this.isDebuggerAttachedDelegate = Utils.IsDebuggerAttached;

			this.throwNewArgumentExceptionDelegate = Utils.ThrowNewArgumentException;
			this.throwNewArgumentNullExceptionDelegate = Utils.ThrowNewArgumentNullException;
			this.throwNewExceptionDelegate = Utils.ThrowNewException;
			this.throwNewIndexOutOfRangeExceptionDelegate = Utils.ThrowNewIndexOutOfRangeException;
			this.throwNewInvalidOperationExceptionDelegate = Utils.ThrowNewInvalidOperationException;
			this.throwNewNotImplementedExceptionDelegate = Utils.ThrowNewNotImplementedException;
			this.throwNewNullReferenceExceptionDelegate = Utils.ThrowNewNullReferenceException;
			this.throwNewInvalidCastExceptionDelegate = Utils.ThrowNewInvalidCastException;
			this.throwNewSecurityExceptionDelegate = Utils.ThrowNewSecurityException;
			this.throwNewUnityExceptionDelegate = Utils.ThrowNewUnityException;

			this.typeArrayToNativeTypeArrayDelegate = ArrayTools.TypeArrayToNativeTypeArray;

			unsafe
			{
				// Each `*ptr++` stores one pointer and advances by IntPtr.Size bytes, so slot N
				// lands at table + N * IntPtr.Size. For example, in a 64-bit process the
				// twenty-fourth entry, getSystemTypeHandleDelegate, is written at offset 23 * 8 =
				// 184. The order of these writes is the contract with the native reader:
				// inserting, removing or reordering any line shifts every later slot.
				IntPtr* ptr = (IntPtr*)table;
				*ptr++ = Marshal.GetFunctionPointerForDelegate (this.getUnityTypeDelegate);
				*ptr++ = Marshal.GetFunctionPointerForDelegate (this.createInstanceDelegate);
				*ptr++ = Marshal.GetFunctionPointerForDelegate (this.createInstanceAndInvokeDefaultConstructorDelegate);
				*ptr++ = Marshal.GetFunctionPointerForDelegate (this.invokeDefaultConstructorDelegate);
				*ptr++ = Marshal.GetFunctionPointerForDelegate (this.invokeMethodDelegate);
				*ptr++ = Marshal.GetFunctionPointerForDelegate (this.invokeMethodBooleanDelegate);
				*ptr++ = Marshal.GetFunctionPointerForDelegate (this.invokeMethodInt32Delegate);
				*ptr++ = Marshal.GetFunctionPointerForDelegate (this.invokeMethodInt64Delegate);
				*ptr++ = Marshal.GetFunctionPointerForDelegate (this.invokeMethodSingleDelegate);
				*ptr++ = Marshal.GetFunctionPointerForDelegate (this.invokeMethodDoubleDelegate);
				*ptr++ = Marshal.GetFunctionPointerForDelegate (this.invokeMethodStringDelegate);
				*ptr++ = Marshal.GetFunctionPointerForDelegate (this.invokeMethodClassDelegate);
				*ptr++ = Marshal.GetFunctionPointerForDelegate (this.getFieldBooleanDelegate);
				*ptr++ = Marshal.GetFunctionPointerForDelegate (this.setFieldBooleanDelegate);
				*ptr++ = Marshal.GetFunctionPointerForDelegate (this.getFieldSingleDelegate);
				*ptr++ = Marshal.GetFunctionPointerForDelegate (this.setFieldSingleDelegate);
				*ptr++ = Marshal.GetFunctionPointerForDelegate (this.getFieldStructDelegate);
				*ptr++ = Marshal.GetFunctionPointerForDelegate (this.setFieldStructDelegate);
				*ptr++ = Marshal.GetFunctionPointerForDelegate (this.getFieldInt32Delegate);
				*ptr++ = Marshal.GetFunctionPointerForDelegate (this.setFieldInt32Delegate);
				*ptr++ = Marshal.GetFunctionPointerForDelegate (this.getFieldInt64Delegate);
				*ptr++ = Marshal.GetFunctionPointerForDelegate (this.setFieldInt64Delegate);
				*ptr++ = Marshal.GetFunctionPointerForDelegate (this.setFieldObjectDelegate);
				*ptr++ = Marshal.GetFunctionPointerForDelegate (this.getSystemTypeHandleDelegate);
				*ptr++ = Marshal.GetFunctionPointerForDelegate (this.getObjectTypeIdDelegate);
				*ptr++ = Marshal.GetFunctionPointerForDelegate (this.getTypeIdFromSystemTypeDelegate);
				*ptr++ = Marshal.GetFunctionPointerForDelegate (this.gatherTypeInformationDelegate);
				*ptr++ = Marshal.GetFunctionPointerForDelegate (this.createObjectFromTypeIdDelegate);
                *ptr++ = Marshal.GetFunctionPointerForDelegate (this.getBlittableStructSizeOfDelegate);
                *ptr++ = Marshal.GetFunctionPointerForDelegate (this.fillIListWithObjectsDelegate);
                *ptr++ = Marshal.GetFunctionPointerForDelegate (this.isDebuggerAttachedDelegate);
                *ptr++ = Marshal.GetFunctionPointerForDelegate (this.throwNewArgumentExceptionDelegate);
				*ptr++ = Marshal.GetFunctionPointerForDelegate (this.throwNewArgumentNullExceptionDelegate);
				*ptr++ = Marshal.GetFunctionPointerForDelegate (this.throwNewExceptionDelegate);
				*ptr++ = Marshal.GetFunctionPointerForDelegate (this.throwNewIndexOutOfRangeExceptionDelegate);
				*ptr++ = Marshal.GetFunctionPointerForDelegate (this.throwNewInvalidOperationExceptionDelegate);
				*ptr++ = Marshal.GetFunctionPointerForDelegate (this.throwNewNotImplementedExceptionDelegate);
				*ptr++ = Marshal.GetFunctionPointerForDelegate (this.throwNewNullReferenceExceptionDelegate);
				*ptr++ = Marshal.GetFunctionPointerForDelegate (this.throwNewInvalidCastExceptionDelegate);
				*ptr++ = Marshal.GetFunctionPointerForDelegate (this.throwNewSecurityExceptionDelegate);
				*ptr++ = Marshal.GetFunctionPointerForDelegate (this.throwNewUnityExceptionDelegate);
				*ptr = Marshal.GetFunctionPointerForDelegate (this.typeArrayToNativeTypeArrayDelegate);
			}
		}

		/// <summary>
		/// The delegate types below fix the signatures that native code calls through the table.
		/// Objects cross the boundary as long values, and most signatures carry an IntPtr that
		/// selects the Unity-side method to run.
		/// </summary>
		private delegate
		IntPtr GetUnityTypeDelegate (int id, IntPtr methodPtr);

		private delegate
		long CreateInstanceDelegate (IntPtr managedHandle, UIntPtr argument);

		/// <summary>
		/// Unlike CreateInstanceDelegate, this signature adds a long* through which the callee can
		/// hand back an exception value instead of throwing across the native boundary.
		/// </summary>
		private unsafe delegate
		long CreateInstanceAndInvokeDefaultConstructorDelegate (IntPtr managedHandle, UIntPtr argument, long* exception);

		private delegate
		long InvokeDefaultConstructorDelegate (long instance);

		/// <summary>
		/// args points to native memory holding long-sized values. The signature carries no count,
		/// so the length is not checked here.
		/// </summary>
		private unsafe delegate
		long InvokeMethodDelegate (long instance, long* args, IntPtr methodPtr);

		private delegate
		long InvokeMethodTypeDelegate (long instance, long arg, IntPtr unityMethod);

		private delegate
		bool GetFieldBooleanDelegate (long instance, IntPtr getterMethodPtr);

		private delegate
		void SetFieldBooleanDelegate (long instance, bool value, IntPtr setterMethodPtr);

		private delegate
		float GetFieldSingleDelegate (long instance, IntPtr getterMethodPtr);

		private delegate
		void SetFieldSingleDelegate (long instance, float value, IntPtr setterMethodPtr);

		/// <summary>
		/// The struct accessors move a single float per call, selected by an int index, rather than
		/// the whole struct.
		/// </summary>
		private delegate
		float GetFieldStructDelegate (long instance, int index, IntPtr getterMethodPtr);

		private delegate
		void SetFieldStructDelegate (long instance, float value, int index, IntPtr setterMethodPtr);

		private delegate
		int GetFieldInt32Delegate (long instance, IntPtr getterMethodPtr);

		private delegate
		void SetFieldInt32Delegate (long instance, int value, IntPtr setterMethodPtr);

		private delegate
		long GetFieldInt64Delegate (long instance, IntPtr getterMethodPtr);

		private delegate
		void SetFieldInt64Delegate (long instance, long value, IntPtr setterMethodPtr);

		private delegate
		void SetFieldObjectDelegate (long instance, long value, IntPtr setterMethodPtr);

		private delegate
		long GetSystemTypeHandleDelegate (int typeId);

		private delegate
		int GetTypeIdFromObjectDelegate (long instance);

        private delegate
        void GatherTypeInformationDelegate (int typeId, IntPtr typeInformation);

        /// <summary>
        /// The out parameter is marshaled as a pointer on the native side, the same form as the
        /// long* used in CreateInstanceAndInvokeDefaultConstructorDelegate.
        /// </summary>
        private delegate
        long CreateObjectFromTypeIdDelegate (int typeId, out long exception);

        private delegate
        int GetBlittableStructSizeOfDelegate (int typeId);

        /// <summary>
        /// scriptingObjects points to objectCount long values, and the list is passed as a long
        /// like any other object.
        /// </summary>
        private unsafe delegate
        void FillIListWithObjectsDelegate (long listObject, long* scriptingObjects, int objectCount);


		private delegate
		bool IsDebuggerAttachedDelegate ();

		/// <summary>
		/// One delegate type serves all ten exception slots; only the Utils method bound to each
		/// slot differs.
		/// </summary>
		private delegate
		long ThrowNewExceptionDelegate (String message);

		/// <summary>
		/// The outcome is written through an int pointer supplied by the caller rather than
		/// returned.
		/// </summary>
		private unsafe delegate
		void TypeArrayToNativeTypeArrayDelegate (long array, int* result);
	}
}
