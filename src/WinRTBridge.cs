/*
 * Entry point that exposes the bridge's service objects and wires native serialization callbacks
 * into the engine's serialization singletons. Every service lives in a static field, so each
 * WinRTBridge instance, including the one from GetInstance, hands out the same shared objects. The
 * Setup methods receive native function pointers as long values. They turn those pointers into
 * typed delegates, or copy a whole callback table from native memory, then install the resulting
 * reader, writer or remapper through that type's SetInstance. A shared engine version counter is
 * bumped atomically and read through GetEngineVersion.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Security;
using System.Threading;
using BridgeInterface;

namespace WinRTBridge
{
    public sealed class WinRTBridge : IBridge
    {
        /// <summary>
        /// The static initializers create all services once per process, before first use of the
        /// class.
        /// </summary>
        private static ExceptionHandling _exceptionHandling = new ExceptionHandling();
        private static GCHandles _gcHandles = new GCHandles();
        private static Marshalling _marshalling = new Marshalling();
        private static MethodTools _methodTools = new MethodTools();
        private static MonoBehaviourSerialization _monoBehaviourSerialization = new MonoBehaviourSerialization();
        private static ObjectInstantiation _objectInstantiation = new ObjectInstantiation();
        private static TypeInformation _typeInformation = new TypeInformation();
        private static UnityEngineObjectTools _unityEngineObjectTools = new UnityEngineObjectTools();
        private static Utils _utils = new Utils();
        private static IDebugOutput _debugOutput = new DebugOutput();
        private static GCHandledObjects _GCHandledObjects = new GCHandledObjects();
        private static ArrayTools _arrayTools = new ArrayTools();

        /// <summary>
        /// Changed only through Interlocked.Increment in IncrementEngineVersion.
        /// </summary>
        private static int _engineVersion = 0;
        private static WinRTBridge _bridge = null;

        /// <summary>
        /// Internal access returns the concrete GCHandles type rather than the IGCHandles
        /// interface.
        /// </summary>
        internal static GCHandles GetGCHandles()
        {
            return _gcHandles;
        }

        /// <summary>
        /// Lazily creates one instance on first call with no locking, and later calls return that
        /// instance.
        /// </summary>
        public static WinRTBridge GetInstance()
        {
            if (_bridge == null)
                _bridge = new WinRTBridge();
            return _bridge;
        }

        /// <summary>
        /// Like the other service properties, it returns a static object, so instances never differ
        /// in what they expose.
        /// </summary>
        public IExceptionHandling ExceptionHandling
        {
            get { return _exceptionHandling; }
        }

        public IGCHandles GCHandles
        {
            get { return _gcHandles; }
        }

        public IMarshalling Marshalling
        {
            get { return _marshalling; }
        }

        public IMethodTools MethodTools
        {
            get { return _methodTools; }
        }

        public IMonoBehaviourSerialization MonoBehaviourSerialization
        {
            get { return _monoBehaviourSerialization; }
        }

        public IObjectInstantiation ObjectInstantiation
        {
            get { return _objectInstantiation; }
        }

        public ITypeInformation TypeInformation
        {
            get { return _typeInformation; }
        }

        public IUnityEngineObjectTools UnityEngineObjectTools
        {
            get { return _unityEngineObjectTools; }
        }

        public IUtils Utils
        {
            get { return _utils; }
        }

        public IDebugOutput DebugOutput
        {
            get { return _debugOutput; }
        }

        public IGCHandledObjects GCHandledObjects
        {
            get { return _GCHandledObjects; }
        }

        public IArrayTools ArrayTools
        {
            get { return _arrayTools; }
        }

        /// <summary>
        /// Each call builds a new ScriptingPinnedArray over the given objects.
        /// </summary>
        public IScriptingPinnedArray CreateArrayFromNativeArray([ReadOnlyArray] object[] objs)
        {
            return new ScriptingPinnedArray(objs);
        }

        /// <summary>
        /// The arguments are managed delegates passed straight through in the same order, with
        /// GUIStyle and RectOffset sharing the ReadStruct type.
        /// </summary>
        public ISerializationReader CreateSerializationReader(SerializationReader_Read serializationReader_Read, SerializationReader_ReadPPtr serializationReader_ReadPPtr, SerializationReader_ReadStruct serializationReader_ReadGUIStyle, SerializationReader_ReadStruct serializationReader_ReadRectOffset, SerializationReader_ReadAnimationCurve serializationReader_ReadAnimationCurve)
        {
            return new SerializationReader(serializationReader_Read, serializationReader_ReadPPtr, serializationReader_ReadGUIStyle, serializationReader_ReadRectOffset, serializationReader_ReadAnimationCurve);
        }

        public ISerializationWriter CreateSerializationWriter(SerializationWriter_Write serializationWriter_Write, SerializationWriter_WritePPtr serializationWriter_WritePPtr, SerializationWriter_WriteStruct serializationWriter_WriteGUIStyle, SerializationWriter_WriteStruct serializationWriter_WriteRectOffset, SerializationWriter_WriteAnimationCurve serializationWriter_WriteAnimationCurve)
        {
            return new SerializationWriter(serializationWriter_Write, serializationWriter_WritePPtr, serializationWriter_WriteGUIStyle, serializationWriter_WriteRectOffset, serializationWriter_WriteAnimationCurve);
        }

        /// <summary>
        /// Each long is a native function address turned into a delegate, and the order of the
        /// constructor arguments must match SerializationWeaverReader's parameters. GUIStyle,
        /// RectOffset, AnimationCurve and Gradient all map to the ReadStruct shape, so a swapped
        /// argument still compiles but calls the wrong native routine.
        /// </summary>
        public void SetupSerializationReader(long serializationReader_Align, long serializationReader_Read, long serializationReader_ReadPPtr, long serializationReader_ReadGUIStyle, long serializationReader_ReadRectOffset, long serializationReader_ReadAnimationCurve, long serializationReader_ReadGradient, long serializationReader_ReadPropertyName)
        {
            UnityEngine.Serialization.SerializedStateReader.SetInstance(new SerializationWeaverReader(
                Marshal.GetDelegateForFunctionPointer<SerializationWeaverReader_Align>(new IntPtr(serializationReader_Align)),
                Marshal.GetDelegateForFunctionPointer<SerializationWeaverReader_Read>(new IntPtr(serializationReader_Read)),
                Marshal.GetDelegateForFunctionPointer<SerializationWeaverReader_ReadPPtr>(new IntPtr(serializationReader_ReadPPtr)),
                Marshal.GetDelegateForFunctionPointer<SerializationWeaverReader_ReadStruct>(new IntPtr(serializationReader_ReadGUIStyle)),
                Marshal.GetDelegateForFunctionPointer<SerializationWeaverReader_ReadStruct>(new IntPtr(serializationReader_ReadRectOffset)),
                Marshal.GetDelegateForFunctionPointer<SerializationWeaverReader_ReadStruct>(new IntPtr(serializationReader_ReadAnimationCurve)),
                Marshal.GetDelegateForFunctionPointer<SerializationWeaverReader_ReadStruct>(new IntPtr(serializationReader_ReadGradient)),
                Marshal.GetDelegateForFunctionPointer<SerializationWeaver_TransferPropertyName>(new IntPtr(serializationReader_ReadPropertyName))));
        }

        /// <summary>
        /// Mirrors the reader setup, except that alignment uses the shared Serialization_Align
        /// delegate rather than a writer-specific one.
        /// </summary>
        public void SetupSerializationWriter(long serializationWriter_Align, long serializationWriter_Write, long serializationWriter_WritePPtr, long serializationWriter_WriteGUIStyle, long serializationWriter_WriteRectOffset, long serializationWriter_WriteAnimationCurve, long serializationWriter_WriteGradient, long serializationWriter_WritePropertyName)
        {
            UnityEngine.Serialization.SerializedStateWriter.SetInstance(new SerializationWeaverWriter(
                Marshal.GetDelegateForFunctionPointer<Serialization_Align>(new IntPtr(serializationWriter_Align)),
                Marshal.GetDelegateForFunctionPointer<SerializationWeaverWriter_Write>(new IntPtr(serializationWriter_Write)),
                Marshal.GetDelegateForFunctionPointer<SerializationWeaverWriter_WritePPtr>(new IntPtr(serializationWriter_WritePPtr)),
                Marshal.GetDelegateForFunctionPointer<SerializationWeaverWriter_WriteStruct>(new IntPtr(serializationWriter_WriteGUIStyle)),
                Marshal.GetDelegateForFunctionPointer<SerializationWeaverWriter_WriteStruct>(new IntPtr(serializationWriter_WriteRectOffset)),
                Marshal.GetDelegateForFunctionPointer<SerializationWeaverWriter_WriteStruct>(new IntPtr(serializationWriter_WriteAnimationCurve)),
                Marshal.GetDelegateForFunctionPointer<SerializationWeaverWriter_WriteStruct>(new IntPtr(serializationWriter_WriteGradient)),
                Marshal.GetDelegateForFunctionPointer<SerializationWeaver_TransferPropertyName>(new IntPtr(serializationWriter_WritePropertyName))));
        }

        /// <summary>
        /// Installs the remapper whose canExecuteSerializationCallbacks flag Utils reads and
        /// writes.
        /// </summary>
        public void SetupSerializationRemapper(long serializationRemapper_Remapper)
        {
            UnityEngine.Serialization.PPtrRemapper.SetInstance(new SerializationWeaverRemapper(
                Marshal.GetDelegateForFunctionPointer<SerializationWeaverRemapper_GetScriptingWrapper>(new IntPtr(serializationRemapper_Remapper))));
        }

        /// <summary>
        /// Copies the whole NamedSerializationTransferFunctions table from the given native address
        /// in one step, so its field layout must match the native side.
        /// </summary>
        public void SetupNamedSerializationReader(long namedSerializationFunctions)
        {
            UnityEngine.Serialization.SerializedNamedStateReader.SetInstance(new NamedSerializationReader(
                Marshal.PtrToStructure<NamedSerializationTransferFunctions>(new IntPtr(namedSerializationFunctions))));
        }

        /// <summary>
        /// Builds the writer from the same struct shape as the reader, with the table read from its
        /// own address.
        /// </summary>
        public void SetupNamedSerializationWriter(long namedSerializationFunctions)
        {
            UnityEngine.Serialization.SerializedNamedStateWriter.SetInstance(new NamedSerializationWriter(
                Marshal.PtrToStructure<NamedSerializationTransferFunctions>(new IntPtr(namedSerializationFunctions))));
        }

        /// <summary>
        /// Interlocked makes concurrent increments from different threads each count once.
        /// </summary>
        public void IncrementEngineVersion()
        {
            Interlocked.Increment(ref _engineVersion);
        }

        /// <summary>
        /// A plain read of the counter that IncrementEngineVersion updates atomically.
        /// </summary>
        public static int GetEngineVersion()
        {
            return _engineVersion;
        }
    }
}
