// Stand-in for the player's interface assembly BridgeInterface: the interfaces through which the
// player calls the bridge, holding the public instance members of the src/ classes that implement
// them.
using System;
using System.Runtime.InteropServices.WindowsRuntime;

namespace BridgeInterface
{
    public interface IBridge
    {
        IExceptionHandling ExceptionHandling { get; }
        IGCHandles GCHandles { get; }
        IMarshalling Marshalling { get; }
        IMethodTools MethodTools { get; }
        IMonoBehaviourSerialization MonoBehaviourSerialization { get; }
        IObjectInstantiation ObjectInstantiation { get; }
        ITypeInformation TypeInformation { get; }
        IUnityEngineObjectTools UnityEngineObjectTools { get; }
        IUtils Utils { get; }
        IDebugOutput DebugOutput { get; }
        IGCHandledObjects GCHandledObjects { get; }
        IArrayTools ArrayTools { get; }
        IScriptingPinnedArray CreateArrayFromNativeArray([ReadOnlyArray] object[] objs);
        ISerializationReader CreateSerializationReader(SerializationReader_Read serializationReader_Read, SerializationReader_ReadPPtr serializationReader_ReadPPtr, SerializationReader_ReadStruct serializationReader_ReadGUIStyle, SerializationReader_ReadStruct serializationReader_ReadRectOffset, SerializationReader_ReadAnimationCurve serializationReader_ReadAnimationCurve);
        ISerializationWriter CreateSerializationWriter(SerializationWriter_Write serializationWriter_Write, SerializationWriter_WritePPtr serializationWriter_WritePPtr, SerializationWriter_WriteStruct serializationWriter_WriteGUIStyle, SerializationWriter_WriteStruct serializationWriter_WriteRectOffset, SerializationWriter_WriteAnimationCurve serializationWriter_WriteAnimationCurve);
        void SetupSerializationReader(long serializationReader_Align, long serializationReader_Read, long serializationReader_ReadPPtr, long serializationReader_ReadGUIStyle, long serializationReader_ReadRectOffset, long serializationReader_ReadAnimationCurve, long serializationReader_ReadGradient, long serializationReader_ReadPropertyName);
        void SetupSerializationWriter(long serializationWriter_Align, long serializationWriter_Write, long serializationWriter_WritePPtr, long serializationWriter_WriteGUIStyle, long serializationWriter_WriteRectOffset, long serializationWriter_WriteAnimationCurve, long serializationWriter_WriteGradient, long serializationWriter_WritePropertyName);
        void SetupSerializationRemapper(long serializationRemapper_Remapper);
        void SetupNamedSerializationReader(long namedSerializationFunctions);
        void SetupNamedSerializationWriter(long namedSerializationFunctions);
        void IncrementEngineVersion();
    }

    public interface IExceptionHandling
    {
        void Initialize(ExceptionHandler handler, ExceptionLogger logger);
        void RaiseException(Int32 exceptionType, String exceptionMessage);
        ExceptionDescription GetExceptionDescription(Int64 handleId);
    }

    public interface IGCHandles
    {
        Int64 Create(object objWrapper);
        Int64 CreateWeak(object objWrapper);
        void Release(Int64 handle);
        object GetObject(Int64 handle);
        Int64 CreateGC(Int64 objWrapper);
        Int64 CreateWeakGC(Int64 objWrapper);
        Int64 GetObjectGC(Int64 handle);
        Int64 PinArray(Int64 objWrapper, out Int64 addr, out Int32 len);
    }

    public interface IMarshalling
    {
        void MarshalNativePtrIntoFirstField(object instance, long ptr);
        long MarshalFirstFieldIntoNativePtr(object instance);
        void MarshalNativePtrIntoFirstFieldGC(long instance, long ptr);
        long MarshalFirstFieldIntoNativePtrGC(long instance);
        long GetMarshalFirstFieldIntoNativePtrDelegatePtr();
        long GetMarshalNativePtrIntoFirstFieldDelegatePtr();
        void SetupMarshalCallbacks(MarshallNativeMonoAnimationEvent1 marshalSetMonoAnimationEvent1, MarshallNativeMonoAnimationEvent2 marshalSetMonoAnimationEvent2, MarshalSetScriptingLOD marshalSetScriptingLOD, MarshalSetNavMeshPath marshalSetNavMeshPath, MarshalSetLightmapDataMono marshalSetLightmapDataMono, MarshalSetMonoTreePrototype marshalSetMonoTreePrototype, MarshalSetMonoDetailPrototype1 marshalSetMonoDetailPrototype1, MarshalSetMonoDetailPrototype2 marshalSetMonoDetailPrototype2, MarshalSetMonoSplatPrototype marshalSetMonoSplatPrototype, MarshalSetScriptingCharacterInfo marshalSetCharacterInfo, MarshalSetMonoAnimatorControllerParameter marshalSetMonoAnimatorControllerParameter, MarshalNavMeshTriangulation marshalNavMeshTriangulation, MarshalConstraintSource marshalConstraintSource, MarshalHPlayable marshalSetPlayable, MarshalStructWithStringIntAndFloat marshalStructWithStringIntAndFloat, MarshalStructWith8ByteAndBoolFields marshalStructWith8ByteAndBoolFields, MarshalClassToStruct marshalClassToStruct, MarshalTileData marshalTileData, MarshalTileAnimationData marshalTileAnimationData, MarshalRaycastHit marshalRaycastHit);
        long MarshallGetManagedCoroutinePtr(long so);
        long MarshallGetManagedUserCustomEventPtr(long so);
        long MarshallGetManagedRemoteConfigSettingsPtr(long so);
        float MarshallGetManagedWaitForSecondsWait(long so);
        void MarshalManagedMonoAnimationEvent(long so, long target);
        void MarshallManagedScriptingLOD(long so, long target);
        void MarshallManagedMonoNavMeshPath(long so, long target);
        void MarshallManagedLightmapDataMono(long so, long target);
        void MarshallManagedMonoTreePrototype(long so, long target);
        void MarshallManagedMonoDetailPrototype(long so, long target);
        void MarshallManagedMonoSplatPrototype(long so, long target);
        void MarshallManagedScriptingCharacterInfo(long so, long target);
        void MarshallManagedAnimatorControllerParameter(long so, long target);
        void MarshallManagedHPlayable(long so, long target);
        void MarshalManagedNavMeshTriangulation(long so, long target);
        void MarshalManagedConstraintSource(long so, long target);
        void MarshalManagedStructWithStringIntAndFloat(long so, long target);
        void MarshalManagedStructWith8ByteAndBoolFields(long so, long target);
        void MarshalManagedClassToStruct(long so, long target);
        void MarshalManagedTileData(long so, long target);
        void MarshalManagedTileAnimationData(long so, long target);
        void MarshalManagedRaycastHit(long so, long target);
        long MarshallNativeMonoAnimationEventTo(float time, string functionName, string stringParameter, long objectReferenceParameter, float floatParameter, int intParameter, int messageOptions, int source, long stateSender, long animatorStateInfoPtr, long animatorClipInfoPtr);
        long MarshallNativeLODTo(float screenRelativeTransitionHeight, float fadeTransitionWidth, long renderers);
        void MarshallNativeResourceRequestTo(long ptr, object path, int typeId, long dest);
        void MarshallNativeNavMashPathTo(long ptr, long corners, long dest);
        void MarshallNativeVoidPtrTo(long ptr, long dest);
        void MarshallNativeControllerColliderHitTo(long controller, long collider, float px, float py, float pz, float nx, float ny, float nz, float mdx, float mdy, float mdz, float motionLength, int push, long dest);
        void MarshallNativeAsyncOperationPtrTo(long ptr, long dest);
        void MarshallNativeMonoTreePrototypeTo(long prefab, float bendFactor, long dest);
        long MarshallNativeMonoWebCamDeviceTo(object name, object depthCameraName, int flags, int kind, long resolutions);
        void MarshallNativeMonoCollisionTo(float rvx, float rvy, float rvz, float ix, float iy, float iz, long rigidbody, long collider, int contactCount, long recycledContacts, long legacyContacts, long dest);
        void MarshallNativeLightmapDataMonoTo(long light, long dir, long shadowMask, long dest);
        void MarshallNativeMonoDetailPrototype1To(long prototype, long prototypeTexture, float healthyColorR, float healthyColorG, float healthyColorB, float healthyColorA, float dryColorR, float dryColorG, float dryColorB, float dryColorA, long dest);
        void MarshallNativeMonoDetailPrototype2To(float minWidth, float maxWidth, float minHeight, float maxHeight, float noiseSpread, float bendFactor, int renderMode, int usePrototypeMesh, long dest);
        void MarshallNativeMonoSplatPrototypeTo(long texture, long normalMap, Vector2Wrapper tileSize, Vector2Wrapper tileOffset, Vector4Wrapper specularMetallic, float smoothness, long dest);
        long MarshallNativeNavMeshTriangulation(long vertices, long indices, long areas, long dest);
        long MarshallNativeConstraintSource(long sourceTransform, float sourceWeight);
        long MarshallNativeRaycastHit(Vector3Wrapper point, Vector3Wrapper normal, uint faceId, float distance, Vector2Wrapper uv, int collider);
        void MarshallNativeCollision2DTo(int enabled, int colliderA, int colliderB, int rigidbodyA, int rigidbodyB, float relVelocityX, float relVelocityY, int contactCount, long recycledContacts, long legacyContacts, long dest);
        long MarshallNativeScriptingCharacterInfoTo(int index, RectWrapper uv, RectWrapper vert, float width, int size, int style, bool flipped);
        long MarshallNativeMonoAnimatorControllerParameterTo(string name, int type, float defaultFloat, int defaultInt, bool defaultBool);
        long MarshallNativeMonoReflectionProbeBlendInfoTo(long probe, float weight);
        void MarshallNativeScriptingTilemapProxyTo(long tilemap, long dest);
        void MarshallNativeClassToStructTo(int intField, long stringField, long dest);
        long MarshallNativeStructWithStringIntAndFloatTo(long stringField, int intField, float floatField);
        long MarshallNativeStructWith8ByteAndBoolFieldsTo(long intField, bool bool1, bool bool2, bool bool3);
        long CreateBoxedObjectFromPrimitiveBool(bool value);
        long CreateBoxedObjectFromPrimitiveSInt32(int value);
        long CreateBoxedObjectFromPrimitiveUInt32(uint value);
        long ConvertScriptingStringToObject(string value);
        string ConvertScriptingObjectToString(long handle);
    }

    public interface IMethodTools
    {
        void InitializeFunctionTable(long table);
    }

    public interface IMonoBehaviourSerialization
    {
        void SetNativeReader(ISerializationReader reader);
        void SetNativeWriter(ISerializationWriter writer);
        void SetNativeRemapper(SerializationRemapper_GetScriptingWrapper remapper);
        void Deserialize(long targetHandle);
        void Serialize(long targetHandle);
        void Remap(long targetHandle);
        string OutputFieldsOfLastSerializable();
    }

    public interface IObjectInstantiation
    {
        long CreateArray(int typeId, int size);
        long CreateArray2D(int typeId, int size1, int size2);
        long CreateArray3D(int typeId, int size1, int size2, int size3);
    }

    public interface ITypeInformation
    {
        long CastScriptingObjectToScriptingArray(long objectWrapper);
        int MakeArrayType(int typeId, int rank);
        long CastObjectToArray(long objectHandle);
        void GetMarshaledTypeSizesAndNames(out long marshaledTypeSizes, out long marshaledTypeNames);
        void SetArrayTypesOfBlittableElements(long arrayTypes, int typeCount);
        void SetArrayTypesOfEnumElements(long arrayTypes, int typeCount);
    }

    public interface IUnityEngineObjectTools
    {
        Int64 ScriptingObjectGetReferenceDataCachedPtr(System.Object objectWrapper);
        void ScriptingObjectSetReferenceDataCachedPtr(System.Object objectWrapper, Int64 cachedPtr);
        Int64 ScriptingObjectGetReferenceDataCachedPtrGC(Int64 objectWrapper);
        void ScriptingObjectSetReferenceDataCachedPtrGC(Int64 objectWrapper, Int64 cachedPtr);
    }

    public interface IUtils
    {
        long LoadAssemblies(string assemblies);
        void ScriptingGUIContentToTempNative(object content, ScriptingGUIContentToTempNativeDelegate callback);
        void ScriptingGUIContentToTempNativeGC(long content, ScriptingGUIContentToTempNativeDelegateGC callback);
        bool CompareObjects(long a, long b);
        int GCMaxGeneration();
        void GCCollect(int maxGeneration);
        void GCWaitForPendingFinalizers();
        long GCGetTotalMemory(bool forceFullCollection);
        void CleanUnityRootObjects();
        string LoadAssembliesError { get; }
        bool CanExecuteSerializationCallbacks { get; set; }
    }

    public interface IDebugOutput
    {
        void Log(long messageUtf8, int length);
    }

    public interface IGCHandledObjects
    {
        Int64 GetPointerToReferences(Int32 blockId);
        bool ConvertObjectToBool(Int64 handle);
        Int32 ConvertObjectToInt32(Int64 handle);
        Single ConvertObjectToSingle(Int64 handle);
        Double ConvertObjectToDouble(Int64 handle);
        String ConvertObjectToString(Int64 handle);
        Int64 ConvertObjectToPointer(Int64 handle);
        Int64 ArrayHandleToPinnedGCHandle(Int64 handleId);
        int AllocatedObjectCount { get; }
        int BlockCount { get; }
        void FreeHandles();
        void ValidateBlocks();
        void ValidateObject(Int64 handleId, int blockId, int handleIdInBlock, int referenceCount, Int64 ptrToReferences);
        void FreeAllBlocks(bool checkForLeaks);
    }

    public interface IArrayTools
    {
        void SetArrayValue(System.Int64 arrayObject, Int32 index, System.Int64 value);
        Int64 GetArrayValue(Int64 arrayObject, Int32 index);
        void SetArrayStringValue(Int64 arrayObject, Int32 index, String value);
        String GetArrayStringValue(Int64 arrayObject, Int32 index);
        void SetArrayTypeValue(Int64 arrayObject, Int32 index, Int32 typeId);
        Int32 GetArrayTypeValue(Int64 arrayObject, Int32 index);
        void SetArrayIntPtrValue(Int64 arrayObject, Int32 index, Int64 value);
        Int64 GetArrayIntPtrValue(Int64 arrayObject, Int32 index);
        Int32 GetArrayLength(Int64 arrayObject);
        object GetArrayObject(Int64 arrayObject);
        Int64 GetArrayPointerToElement(Int64 arrayObject);
    }

    public interface IScriptingPinnedArray
    {
        long Ptr { get; }
        void SetValue(int index, object value);
        object GetValue(int index);
        int Length { get; }
        object ArrayObject { get; }
    }

    public interface ISerializationReader
    {
    }

    public interface ISerializationWriter
    {
    }
}
