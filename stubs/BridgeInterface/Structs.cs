// Stand-in for the player's interface assembly BridgeInterface: the structs and delegates that
// src/ hands across the boundary, written only from how src/ uses them.
using System;

namespace BridgeInterface
{
    public struct RectWrapper
    {
        public float m_XMin, m_YMin, m_Width, m_Height;
    }

    public struct ColorWrapper
    {
        public float r, g, b, a;
    }

    public struct Vector2Wrapper
    {
        public float x, y;
    }

    public struct Vector3Wrapper
    {
        public float x, y, z;
    }

    public struct Vector4Wrapper
    {
        public float x, y, z, w;
    }

    public struct ExceptionDescription
    {
        public string condition;
        public string stacktrace;
        public string strippedStacktrace;
        public string file;
        public int errorNum;
        public int line;
    }

    public delegate void ExceptionHandler(long exception);
    public delegate void ExceptionLogger(long exception, string message);

    public delegate void ScriptingGUIContentToTempNativeDelegate(string text, string tooltip, object image);
    public delegate void ScriptingGUIContentToTempNativeDelegateGC(string text, string tooltip, long image);

    public delegate long SerializationRemapper_GetScriptingWrapper(int oldInstanceId);

    public delegate void SerializationReader_Read(long ptr, int size, bool align);
    public delegate long SerializationReader_ReadPPtr();
    public delegate void SerializationReader_ReadStruct(long ptr);
    public delegate long SerializationReader_ReadAnimationCurve();

    public delegate void SerializationWriter_Write(long ptr, int size, bool align);
    public delegate void SerializationWriter_WritePPtr(int instanceId);
    public delegate void SerializationWriter_WriteStruct(long ptr);
    public delegate void SerializationWriter_WriteAnimationCurve(long ptr);

    // The callbacks of Marshalling.SetupMarshalCallbacks, each with the values its MarshalManaged*
    // method passes, in that order.
    public delegate void MarshallNativeMonoAnimationEvent1(long target, float time, string functionName, string stringParameter, long objectReferenceParameter, float floatParameter, int intParameter, int messageOptions, int source, long stateSender);
    public delegate void MarshallNativeMonoAnimationEvent2(long target, long animatorStateInfo, long animatorClipInfo);
    public delegate void MarshalSetScriptingLOD(long target, float screenRelativeTransitionHeight, float fadeTransitionWidth, long renderers);
    public delegate void MarshalSetNavMeshPath(long target, long ptr, long corners);
    public delegate void MarshalSetLightmapDataMono(long target, long light, long dir, long shadowMask);
    public delegate void MarshalSetMonoTreePrototype(long target, long prefab, float bendFactor);
    public delegate void MarshalSetMonoDetailPrototype1(long target, long prototype, long prototypeTexture, ColorWrapper healthyColor, ColorWrapper dryColor);
    public delegate void MarshalSetMonoDetailPrototype2(long target, float minWidth, float maxWidth, float minHeight, float maxHeight, float noiseSpread, float bendFactor, int renderMode, int usePrototypeMesh);
    public delegate void MarshalSetMonoSplatPrototype(long target, long texture, long normalMap, Vector2Wrapper tileSize, Vector2Wrapper tileOffset, Vector4Wrapper specularMetallic, float smoothness);
    public delegate void MarshalSetScriptingCharacterInfo(long target, int index, RectWrapper uv, RectWrapper vert, float width, int size, int style, bool flipped);
    public delegate void MarshalSetMonoAnimatorControllerParameter(long target, string name, int type, float defaultFloat, float defaultInt, bool defaultBool);
    public delegate void MarshalNavMeshTriangulation(long target, long vertices, long indices, long areas);
    public delegate void MarshalConstraintSource(long target, long sourceTransform, float weight);
    public delegate void MarshalHPlayable(long target, long handle, int version);
    public delegate void MarshalStructWithStringIntAndFloat(long target);
    public delegate void MarshalStructWith8ByteAndBoolFields(long target);
    public delegate void MarshalClassToStruct(long target);
    public delegate void MarshalTileData(long target, long sprite, ColorWrapper color, ColorWrapper row0, ColorWrapper row1, ColorWrapper row2, ColorWrapper row3, long gameObject, int flags);
    public delegate void MarshalTileAnimationData(long target, long animatedSprites, float animationSpeed, float animationStartTime);
    public delegate void MarshalRaycastHit(long target, Vector3Wrapper point, Vector3Wrapper normal, uint faceId, float distance, Vector2Wrapper uv, int collider);
}
