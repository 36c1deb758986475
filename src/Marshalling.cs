/*
 * Converts values between native engine code and managed UnityEngine objects, which cross the
 * boundary as long GC handles resolved and created through GCHandledObjects. The MarshalManaged*
 * methods read a managed object from a handle and push its fields into native setter callbacks
 * that SetupMarshalCallbacks stores. The MarshallNative*To methods either fill an existing object
 * named by a dest handle or build a new object and return a fresh handle to it. A static
 * constructor builds two type-to-IIntPtrMarshaler tables, and the first-field methods use them to
 * read or write the native pointer held inside a managed wrapper. SetupMarshalCallbacks must run
 * before any MarshalManaged* method that forwards through a callback, because those delegate
 * fields start as null.
 */
using BridgeInterface;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Analytics;
using UnityEngine.Animations;
using UnityEngine.Experimental;
using UnityEngine.Experimental.XR;
using UnityEngine.Profiling;
using UnityEngine.Rendering;
using UnityEngine.Playables;
using UnityEngine.XR.WSA;
using UnityEngine.XR.WSA.Input;
using UnityEngine.XR.WSA.Persistence;
using UnityEngine.XR.WSA.WebCam;
using UnityEngine.XR.WSA.Sharing;
using UnityEngineInternal.Video;
using WinRTBridge;
using UnityEngine.Networking;
using UnityEngine.Tilemaps;

namespace WinRTBridge
{
    public sealed class Marshalling : BridgeInterface.IMarshalling
    {
        /// <summary>
        /// Signatures of the two entry points that native code calls through raw function pointers.
        /// The object arrives as a GC handle in a long, not as a managed reference, and pointers
        /// travel as long so that one layout serves 32- and 64-bit builds.
        /// </summary>
        internal delegate long MarshalFirstFieldIntoNativePtrDelegate(long instance);
        internal delegate void MarshalNativePtrIntoFirstFieldDelegate(long instance, long ptr);

        /// <summary>
        /// Exact-type table: a lookup hits only when the key equals the object's runtime type. It
        /// is filled once by the static constructor and only read afterwards, by both first-field
        /// methods.
        /// </summary>
        internal static Dictionary<Type, IIntPtrMarshaler> _intPtrMarshallers;
        /// <summary>
        /// Fallback table, searched by assignability after an exact miss, so that any subclass of a
        /// listed base resolves to the base's marshaler. Its entries are the shared Instance
        /// objects of their marshaler types.
        /// </summary>
        internal static Dictionary<Type, IIntPtrMarshaler> _baseClassIntPtrMarshallers;

        /// <summary>
        /// Hold the delegates whose function pointers are handed out below.
        /// Marshal.GetFunctionPointerForDelegate requires the delegate to stay reachable while
        /// native code can call the pointer, and these fields keep that reference alive.
        /// </summary>
        MarshalFirstFieldIntoNativePtrDelegate _marshalFirstFieldIntoNativePtrDelegate = null;
        MarshalNativePtrIntoFirstFieldDelegate _marshalNativePtrIntoFirstFieldDelegate = null;

        /// <summary>
        /// Native setters received in SetupMarshalCallbacks. Each MarshalManaged* method forwards
        /// the fields of one managed type through the matching field, so they must be set before
        /// those methods run.
        /// </summary>
        MarshallNativeMonoAnimationEvent1 _marshalSetMonoAnimationEvent1 = null;
        MarshallNativeMonoAnimationEvent2 _marshalSetMonoAnimationEvent2 = null;
        MarshalSetScriptingLOD _marshalSetScriptingLOD = null;
        MarshalSetNavMeshPath _marshalSetNavMeshPath = null;
        MarshalSetLightmapDataMono _marshalSetLightmapDataMono = null;
        MarshalSetMonoTreePrototype _marshalSetMonoTreePrototype = null;
        MarshalSetMonoDetailPrototype1 _marshalSetMonoDetailPrototype1 = null;
        MarshalSetMonoDetailPrototype2 _marshalSetMonoDetailPrototype2 = null;
        MarshalSetMonoSplatPrototype _marshalSetMonoSplatPrototype = null;
        MarshalSetScriptingCharacterInfo _marshalSetScriptingCharacterInfo = null;
        MarshalSetMonoAnimatorControllerParameter _marshalSetMonoAnimatorControllerParameter = null;
        MarshalNavMeshTriangulation _marshalNavMeshTriangulation = null;
        MarshalConstraintSource _marshalConstraintSource = null;

        MarshalHPlayable _marshalSetPlayable = null;
        MarshalStructWithStringIntAndFloat _marshalStructWithStringIntAndFloat = null;
        MarshalStructWith8ByteAndBoolFields _marshalStructWith8ByteAndBoolFields = null;
        MarshalClassToStruct _marshalClassToStruct = null;
        MarshalTileData _marshalTileData = null;
        MarshalTileAnimationData _marshalTileAnimationData = null;
        MarshalRaycastHit _marshalRaycastHit = null;

        /// <summary>
        /// Chooses a marshaler for the instance's runtime type: first by exact lookup, then by the
        /// first base-class entry the type is assignable to. If neither fits, the
        /// NotSupportedException is caught below. The failure is only logged with the type's full
        /// name, and the method returns normally without writing anything.
        /// </summary>
        public void MarshalNativePtrIntoFirstField(object instance, long ptr)
        {
            try
            {
                // Runtime type, not the declared one. For a ResourceRequest this finds the
                // ResourceRequest entry rather than the AsyncOperation one, because each has its
                // own key.
                Type type = instance.GetType();

                IIntPtrMarshaler ptrMarshaller;

                if (_intPtrMarshallers.TryGetValue(type, out ptrMarshaller))
                {
                    // The long is rebuilt as an IntPtr because the marshaler's setter works on
                    // IntPtr.
                    ptrMarshaller.SetIntPtr(instance, new IntPtr(ptr));
                    return;
                }

                // Example: an instance of a DownloadHandler subclass misses the exact table. The
                // DownloadHandler key's IsAssignableFrom then returns true, and
                // DownloadHandlerIntPtrMarshaler.Instance does the write.
                foreach (var item in _baseClassIntPtrMarshallers)
                {
                    TypeInfo typeInfo = item.Key.GetTypeInfo();

                    if (typeInfo.IsAssignableFrom(type.GetTypeInfo()))
                    {
                        item.Value.SetIntPtr(instance, new IntPtr(ptr));
                        return;
                    }
                }

                // Reached only when neither table has a fitting entry. It is caught by the handler
                // below, so callers see no exception.
                throw new NotSupportedException();
            }
            catch (System.Exception ex)
            {
                ExceptionHandling.LogException(ex, "MarshalNativePtrIntoFirstField type: " + instance.GetType().FullName);
            }
        }

        /// <summary>
        /// Reads the native pointer with the same two-stage lookup as the setter above. On a lookup
        /// miss or any exception it logs and returns 0, so a 0 result also stands for failure, with
        /// the cause only in the log.
        /// </summary>
        public long MarshalFirstFieldIntoNativePtr(object instance)
        {
            try
            {
                Type type = instance.GetType();

                IIntPtrMarshaler ptrMarshaller;

                if (_intPtrMarshallers.TryGetValue(type, out ptrMarshaller))
                {
                    // The IntPtr to long conversion widens on 32-bit processes and is exact on
                    // 64-bit ones.
                    return (long) ptrMarshaller.GetIntPtr(instance);
                }

                foreach (var item in _baseClassIntPtrMarshallers)
                {
                    TypeInfo typeInfo = item.Key.GetTypeInfo();

                    if (typeInfo.IsAssignableFrom(type.GetTypeInfo()))
                    {
                        // Returns from the first assignable base entry found in the enumeration;
                        // the remaining entries are not checked.
                        return (long) item.Value.GetIntPtr(instance);
                    }
                }

                throw new NotSupportedException();
            }
            catch (System.Exception ex)
            {
                ExceptionHandling.LogException(ex, "MarshalFirstFieldIntoNativePtr type: " + instance.GetType().FullName);
            }

            return 0;
        }

        /// <summary>
        /// Targets of the function pointers below: native code passes a GC handle, which is
        /// resolved to the object and then handled by the object-based overload.
        /// </summary>
        public void MarshalNativePtrIntoFirstFieldGC(long instance, long ptr)
        {
            MarshalNativePtrIntoFirstField(GCHandledObjects.GCHandleToObject(instance), ptr);
        }

        public long MarshalFirstFieldIntoNativePtrGC(long instance)
        {
            return MarshalFirstFieldIntoNativePtr(GCHandledObjects.GCHandleToObject(instance));
        }

        /// <summary>
        /// Stores the delegate in its field before taking the pointer, so it stays referenced after
        /// this method returns. It returns the pointer as a long, or 0 if creating it threw. A
        /// later call replaces the stored delegate.
        /// </summary>
        public long GetMarshalFirstFieldIntoNativePtrDelegatePtr()
        {
            try
            {
                _marshalFirstFieldIntoNativePtrDelegate = MarshalFirstFieldIntoNativePtrGC;
                return (long) Marshal.GetFunctionPointerForDelegate<MarshalFirstFieldIntoNativePtrDelegate>(_marshalFirstFieldIntoNativePtrDelegate);
            }
            catch (System.Exception ex)
            {
                ExceptionHandling.LogException(ex, null);
            }

            return 0;
        }

        /// <summary>
        /// Same pattern as the getter above, for the setter direction.
        /// </summary>
        public long GetMarshalNativePtrIntoFirstFieldDelegatePtr()
        {
            try
            {
                _marshalNativePtrIntoFirstFieldDelegate = MarshalNativePtrIntoFirstFieldGC;
                return (long) Marshal.GetFunctionPointerForDelegate<MarshalNativePtrIntoFirstFieldDelegate>(_marshalNativePtrIntoFirstFieldDelegate);
            }
            catch (System.Exception ex)
            {
                ExceptionHandling.LogException(ex, null);
            }

            return 0;
        }

        /// <summary>
        /// RectWrapper stores min corner plus size, which matches Rect's (x, y, width, height)
        /// constructor. Example: wrapper {1, 2, 3, 4} gives a Rect at (1, 2) that is 3 wide and 4
        /// high.
        /// </summary>
        static internal Rect ToUnityEngineRect(RectWrapper rc)
        {
            return new Rect(rc.m_XMin, rc.m_YMin, rc.m_Width, rc.m_Height);
        }

        /// <summary>
        /// The local is a struct without an initializer, so definite assignment requires every
        /// field to be written before return. A field added to RectWrapper therefore needs an
        /// assignment here, or the method won't compile.
        /// </summary>
        static internal RectWrapper ToRectWrapper(Rect rc)
        {
            RectWrapper wrapper;

            wrapper.m_XMin = rc.xMin;
            wrapper.m_YMin = rc.yMin;
            wrapper.m_Width = rc.width;
            wrapper.m_Height = rc.height;

            return wrapper;
        }

        /// <summary>
        /// ColorWrapper also carries Matrix4x4 rows in MarshalManagedTileData. There each row
        /// Vector4 converts to Color first, so r, g, b, a hold x, y, z, w.
        /// </summary>
        static internal ColorWrapper ToColorWrapper(Color c)
        {
            ColorWrapper wrapper;

            wrapper.r = c.r;
            wrapper.g = c.g;
            wrapper.b = c.b;
            wrapper.a = c.a;

            return wrapper;
        }

        static internal Vector2Wrapper ToVector2Wrapper(Vector2 v)
        {
            Vector2Wrapper wrapper;

            wrapper.x = v.x;
            wrapper.y = v.y;

            return wrapper;
        }

        static internal Vector3Wrapper ToVector3Wrapper(Vector3 v)
        {
            Vector3Wrapper wrapper;

            wrapper.x = v.x;
            wrapper.y = v.y;
            wrapper.z = v.z;

            return wrapper;
        }

        static internal Vector4Wrapper ToVector4Wrapper(Vector4 v)
        {
            Vector4Wrapper wrapper;

            wrapper.x = v.x;
            wrapper.y = v.y;
            wrapper.z = v.z;
            wrapper.w = v.w;

            return wrapper;
        }

        /// <summary>
        /// Stores the native setter for each MarshalManaged* method. The parameter order must match
        /// the native caller's argument order, since binding is by position. A second call replaces
        /// every setter at once.
        /// </summary>
        public void SetupMarshalCallbacks(
            BridgeInterface.MarshallNativeMonoAnimationEvent1 marshalSetMonoAnimationEvent1,
            BridgeInterface.MarshallNativeMonoAnimationEvent2 marshalSetMonoAnimationEvent2,
            BridgeInterface.MarshalSetScriptingLOD marshalSetScriptingLOD,
            BridgeInterface.MarshalSetNavMeshPath marshalSetNavMeshPath,
            BridgeInterface.MarshalSetLightmapDataMono marshalSetLightmapDataMono,
            BridgeInterface.MarshalSetMonoTreePrototype marshalSetMonoTreePrototype,
            BridgeInterface.MarshalSetMonoDetailPrototype1 marshalSetMonoDetailPrototype1,
            BridgeInterface.MarshalSetMonoDetailPrototype2 marshalSetMonoDetailPrototype2,
            BridgeInterface.MarshalSetMonoSplatPrototype marshalSetMonoSplatPrototype,
            BridgeInterface.MarshalSetScriptingCharacterInfo marshalSetCharacterInfo,
            BridgeInterface.MarshalSetMonoAnimatorControllerParameter marshalSetMonoAnimatorControllerParameter,
            BridgeInterface.MarshalNavMeshTriangulation marshalNavMeshTriangulation,
            BridgeInterface.MarshalConstraintSource marshalConstraintSource,
            BridgeInterface.MarshalHPlayable marshalSetPlayable,
            BridgeInterface.MarshalStructWithStringIntAndFloat marshalStructWithStringIntAndFloat,
            BridgeInterface.MarshalStructWith8ByteAndBoolFields marshalStructWith8ByteAndBoolFields,
            BridgeInterface.MarshalClassToStruct marshalClassToStruct,
            BridgeInterface.MarshalTileData marshalTileData,
            BridgeInterface.MarshalTileAnimationData marshalTileAnimationData,
            BridgeInterface.MarshalRaycastHit marshalRaycastHit
            )
        {
            _marshalSetMonoAnimationEvent1 = marshalSetMonoAnimationEvent1;
            _marshalSetMonoAnimationEvent2 = marshalSetMonoAnimationEvent2;
            _marshalSetScriptingLOD = marshalSetScriptingLOD;
            _marshalSetNavMeshPath = marshalSetNavMeshPath;
            _marshalSetLightmapDataMono = marshalSetLightmapDataMono;
            _marshalSetMonoTreePrototype = marshalSetMonoTreePrototype;
            _marshalSetMonoDetailPrototype1 = marshalSetMonoDetailPrototype1;
            _marshalSetMonoDetailPrototype2 = marshalSetMonoDetailPrototype2;
            _marshalSetMonoSplatPrototype = marshalSetMonoSplatPrototype;
            _marshalSetScriptingCharacterInfo = marshalSetCharacterInfo;
            _marshalSetMonoAnimatorControllerParameter = marshalSetMonoAnimatorControllerParameter;
            _marshalNavMeshTriangulation = marshalNavMeshTriangulation;
            _marshalConstraintSource = marshalConstraintSource;
            _marshalSetPlayable = marshalSetPlayable;
            _marshalStructWithStringIntAndFloat = marshalStructWithStringIntAndFloat;
            _marshalStructWith8ByteAndBoolFields = marshalStructWith8ByteAndBoolFields;
            _marshalClassToStruct = marshalClassToStruct;
            _marshalTileData = marshalTileData;
            _marshalTileAnimationData = marshalTileAnimationData;
            _marshalRaycastHit = marshalRaycastHit;
        }

        /// <summary>
        /// Returns the native pointer held by a Coroutine, or 0 when the handle resolves to null.
        /// The cast throws InvalidCastException if the handle names an object of another type.
        /// </summary>
        public long MarshallGetManagedCoroutinePtr(long so)
        {
            Coroutine c = (Coroutine) GCHandledObjects.GCHandleToObject(so);

            if (c != null)
            {
                return (long) c.m_Ptr;
            }

            return 0;
        }

        /// <summary>
        /// Same pattern for CustomEventData: its stored pointer, or 0 for a null object.
        /// </summary>
        public long MarshallGetManagedUserCustomEventPtr(long so)
        {
            CustomEventData c = (CustomEventData) GCHandledObjects.GCHandleToObject(so);

            if (c != null)
            {
                return (long) c.m_Ptr;
            }

            return 0;
        }

        /// <summary>
        /// Same pattern for RemoteConfigSettings.
        /// </summary>
        public long MarshallGetManagedRemoteConfigSettingsPtr(long so)
        {
            RemoteConfigSettings c = (RemoteConfigSettings) GCHandledObjects.GCHandleToObject(so);

            if (c != null)
            {
                return (long) c.m_Ptr;
            }

            return 0;
        }

        /// <summary>
        /// Returns the wait length in seconds, or 0 when the handle resolves to null. A 0 result
        /// therefore covers both a zero-second wait and a missing object.
        /// </summary>
        public float MarshallGetManagedWaitForSecondsWait(long so)
        {
            WaitForSeconds s = (WaitForSeconds) GCHandledObjects.GCHandleToObject(so);

            if (s != null)
            {
                return s.m_Seconds;
            }

            return 0;
        }

        /// <summary>
        /// Uses two callbacks. The first carries scalars, strings and object handles; the second
        /// carries raw addresses of the two info structs embedded in the event. The addresses are
        /// valid only inside the fixed block, so native code has to copy the structs during the
        /// second call.
        /// </summary>
        public unsafe void MarshalManagedMonoAnimationEvent(long so, long target)
        {
            AnimationEvent animationEvent = (AnimationEvent) GCHandledObjects.GCHandleToObject(so);
            // Taking the address of a field of a class instance with fixed pins the whole object,
            // so the garbage collector cannot move it while the two pointers are in use.
            fixed (AnimatorStateInfo* animatorStateInfo = &animationEvent.m_AnimatorStateInfo)
            fixed (AnimatorClipInfo* animatorClipInfo = &animationEvent.m_AnimatorClipInfo)
            {
                // Null strings are replaced by "" before crossing. The object reference and state
                // sender are each wrapped in a new GC handle, and the Source enum is sent as its
                // int value.
                _marshalSetMonoAnimationEvent1(target, animationEvent.m_Time, animationEvent.m_FunctionName == null ? "" : animationEvent.m_FunctionName, animationEvent.m_StringParameter == null ? "" : animationEvent.m_StringParameter,
                    GCHandledObjects.ObjectToGCHandle(animationEvent.m_ObjectReferenceParameter), animationEvent.m_FloatParameter, animationEvent.m_IntParameter, animationEvent.m_MessageOptions, (int) animationEvent.m_Source, GCHandledObjects.ObjectToGCHandle(animationEvent.m_StateSender));

                _marshalSetMonoAnimationEvent2(target, (long) animatorStateInfo, (long) animatorClipInfo);
            }
        }

        public void MarshallManagedScriptingLOD(long so, long target)
        {
            LOD lod = (LOD) GCHandledObjects.GCHandleToObject(so);
            // The renderers array is wrapped in a ScriptingPinnedArray and passed as a handle.
            // MarshallNativeLODTo reads it back with GCHandleToPinnedArrayObject.
            _marshalSetScriptingLOD(target, lod.screenRelativeTransitionHeight, lod.fadeTransitionWidth, GCHandledObjects.ObjectToGCHandle(new ScriptingPinnedArray(lod.renderers)));
        }

        public void MarshallManagedMonoNavMeshPath(long so, long target)
        {
            NavMeshPath navMeshPath = (NavMeshPath) GCHandledObjects.GCHandleToObject(so);
            // Sends the path's own native pointer together with its corners array, wrapped as a
            // pinned array the way the LOD renderers are.
            _marshalSetNavMeshPath(target, navMeshPath.m_Ptr.ToInt64(), GCHandledObjects.ObjectToGCHandle(new ScriptingPinnedArray(navMeshPath.m_corners)));
        }

        public void MarshallManagedLightmapDataMono(long so, long target)
        {
            LightmapData lightmapData = (LightmapData) GCHandledObjects.GCHandleToObject(so);
            // Nothing is sent when the handle resolves to null, so the native target is left as it
            // was.
            if (lightmapData != null)
                _marshalSetLightmapDataMono(target, GCHandledObjects.ObjectToGCHandle(lightmapData.m_Light), GCHandledObjects.ObjectToGCHandle(lightmapData.m_Dir), GCHandledObjects.ObjectToGCHandle(lightmapData.m_ShadowMask));
        }

        public void MarshallManagedMonoTreePrototype(long so, long target)
        {
            TreePrototype treePrototype = (TreePrototype) GCHandledObjects.GCHandleToObject(so);
            // Sends the prefab as a GC handle and the bend factor as is; a null prototype is
            // skipped.
            if (treePrototype != null)
                _marshalSetMonoTreePrototype(target, GCHandledObjects.ObjectToGCHandle(treePrototype.prefab), treePrototype.bendFactor);
        }

        /// <summary>
        /// Split across two callbacks. The first sends object handles and the two colors; the
        /// second sends the size and noise settings, the render mode as an int, and
        /// usePrototypeMesh as 1 or 0. MarshallNativeMonoDetailPrototype1To and 2To are the reverse
        /// pair.
        /// </summary>
        public void MarshallManagedMonoDetailPrototype(long so, long target)
        {
            DetailPrototype detailPrototype = (DetailPrototype) GCHandledObjects.GCHandleToObject(so);
            if (detailPrototype != null)
            {
                Color healthyColor = detailPrototype.healthyColor;
                Color dryColor = detailPrototype.dryColor;

                _marshalSetMonoDetailPrototype1(target, GCHandledObjects.ObjectToGCHandle(detailPrototype.prototype), GCHandledObjects.ObjectToGCHandle(detailPrototype.prototypeTexture), ToColorWrapper(healthyColor), ToColorWrapper(dryColor));

                _marshalSetMonoDetailPrototype2(target, detailPrototype.minWidth, detailPrototype.maxWidth, detailPrototype.minHeight, detailPrototype.maxHeight,
                    detailPrototype.noiseSpread, detailPrototype.bendFactor, (int) detailPrototype.renderMode, detailPrototype.usePrototypeMesh ? 1 : 0);
            }
        }

        public void MarshallManagedMonoSplatPrototype(long so, long target)
        {
            SplatPrototype splatPrototype = (SplatPrototype) GCHandledObjects.GCHandleToObject(so);
            if (splatPrototype != null)
            {
                // Textures go as GC handles, tile size and offset as Vector2Wrapper, and the
                // specular/metallic value as Vector4Wrapper; a null prototype is skipped.
                _marshalSetMonoSplatPrototype(target, GCHandledObjects.ObjectToGCHandle(splatPrototype.m_Texture), GCHandledObjects.ObjectToGCHandle(splatPrototype.m_NormalMap), ToVector2Wrapper(splatPrototype.m_TileSize),
                    ToVector2Wrapper(splatPrototype.m_TileOffset), ToVector4Wrapper(splatPrototype.m_SpecularMetallic), splatPrototype.m_Smoothness);
            }
        }

        public void MarshallManagedScriptingCharacterInfo(long so, long target)
        {
            CharacterInfo c = (CharacterInfo) GCHandledObjects.GCHandleToObject(so);
            // Both rects pass through ToRectWrapper and the style enum goes as its int value.
            // MarshallNativeScriptingCharacterInfoTo rebuilds the same fields.
            _marshalSetScriptingCharacterInfo(target, c.index, ToRectWrapper(c.uv), ToRectWrapper(c.vert), c.width, c.size, (int) c.style, c.flipped);
        }

        public void MarshallManagedAnimatorControllerParameter(long so, long target)
        {
            AnimatorControllerParameter c = (AnimatorControllerParameter) GCHandledObjects.GCHandleToObject(so);
            // The int default is passed as a float to fit the callback. Example: a default of 7
            // arrives as 7.0f, while MarshallNativeMonoAnimatorControllerParameterTo takes it back
            // as an int.
            _marshalSetMonoAnimatorControllerParameter(target, c.m_Name, (int) c.m_Type, c.m_DefaultFloat, (float) c.m_DefaultInt, c.m_DefaultBool);
        }

        public void MarshallManagedHPlayable(long so, long target)
        {
            PlayableHandle c = (PlayableHandle) GCHandledObjects.GCHandleToObject(so);
            // The handle field is widened to long and sent with its version number.
            _marshalSetPlayable(target, (long) c.m_Handle, c.m_Version);
        }

        public void MarshalManagedNavMeshTriangulation(long so, long target)
        {
            NavMeshTriangulation navMeshTriangulation = (NavMeshTriangulation) GCHandledObjects.GCHandleToObject(so);
            // The three arrays go through ArrayToGCHandle, not the ScriptingPinnedArray wrapping
            // used for LOD and NavMeshPath.
            _marshalNavMeshTriangulation(target, GCHandledObjects.ArrayToGCHandle(navMeshTriangulation.vertices), GCHandledObjects.ArrayToGCHandle(navMeshTriangulation.indices), GCHandledObjects.ArrayToGCHandle(navMeshTriangulation.areas));
        }

        public void MarshalManagedConstraintSource(long so, long target)
        {
            ConstraintSource c = (ConstraintSource) GCHandledObjects.GCHandleToObject(so);
            // The source transform crosses as a GC handle and the weight as a float.
            _marshalConstraintSource(target, GCHandledObjects.ObjectToGCHandle(c.sourceTransform), c.weight);
        }

        public void MarshalManagedStructWithStringIntAndFloat(long so, long target)
        {
        }

        public void MarshalManagedStructWith8ByteAndBoolFields(long so, long target)
        {
        }

        public void MarshalManagedClassToStruct(long so, long target)
        {
        }

        public void MarshalManagedTileData(long so, long target)
        {
            TileData tileData = (TileData) GCHandledObjects.GCHandleToObject(so);
            // The tile transform matrix is sent one row at a time. Each Vector4 row is implicitly
            // converted to Color and then to ColorWrapper. Example: an identity matrix's row 0,
            // (1, 0, 0, 0), arrives as r=1, g=0, b=0, a=0. The flags enum goes as its int value.
            _marshalTileData(target, GCHandledObjects.ObjectToGCHandle(tileData.sprite), ToColorWrapper(tileData.color), ToColorWrapper(tileData.transform.GetRow(0)), ToColorWrapper(tileData.transform.GetRow(1)),
                ToColorWrapper(tileData.transform.GetRow(2)), ToColorWrapper(tileData.transform.GetRow(3)), GCHandledObjects.ObjectToGCHandle(tileData.gameObject), (int) tileData.flags);
        }

        public void MarshalManagedTileAnimationData(long so, long target)
        {
            TileAnimationData tileAnimationData = (TileAnimationData) GCHandledObjects.GCHandleToObject(so);
            // The sprite array crosses through ArrayToGCHandle; speed and start time are plain
            // floats.
            _marshalTileAnimationData(target, GCHandledObjects.ArrayToGCHandle(tileAnimationData.animatedSprites), tileAnimationData.animationSpeed, tileAnimationData.animationStartTime);
        }

        public void MarshalManagedRaycastHit(long so, long target)
        {
            UnityEngine.RaycastHit raycastHit = (UnityEngine.RaycastHit) GCHandledObjects.GCHandleToObject(so);
            // Point, normal and UV are converted to wrappers. The collider field is passed exactly
            // as stored, with no handle conversion.
            _marshalRaycastHit(target, ToVector3Wrapper(raycastHit.m_Point), ToVector3Wrapper(raycastHit.m_Normal), raycastHit.m_FaceID, raycastHit.m_Distance, ToVector2Wrapper(raycastHit.m_UV), raycastHit.m_Collider);
        }

        /// <summary>
        /// Reverse of MarshalManagedMonoAnimationEvent: builds a new event and returns a new handle
        /// to it. Marshal.PtrToStructure copies both info structs out of native memory, so the
        /// event does not depend on those buffers after this call. Object parameters are resolved
        /// from their handles.
        /// </summary>
        public long MarshallNativeMonoAnimationEventTo(float time, string functionName, string stringParameter, long objectReferenceParameter,
            float floatParameter, int intParameter, int messageOptions, int source, long stateSender, long animatorStateInfoPtr, long animatorClipInfoPtr)
        {
            AnimationEvent a = new AnimationEvent();
            a.m_Time = time;
            a.m_FunctionName = functionName;
            a.m_StringParameter = stringParameter;
            a.m_ObjectReferenceParameter = (UnityEngine.Object) GCHandledObjects.GCHandleToObject(objectReferenceParameter);
            a.m_FloatParameter = floatParameter;
            a.m_IntParameter = intParameter;
            a.m_MessageOptions = messageOptions;
            a.m_Source = (AnimationEventSource) source;
            a.m_StateSender = (AnimationState) GCHandledObjects.GCHandleToObject(stateSender);
            a.m_AnimatorStateInfo = (AnimatorStateInfo) Marshal.PtrToStructure(new IntPtr(animatorStateInfoPtr), typeof(AnimatorStateInfo));
            a.m_AnimatorClipInfo = (AnimatorClipInfo) Marshal.PtrToStructure(new IntPtr(animatorClipInfoPtr), typeof(AnimatorClipInfo));

            return GCHandledObjects.ObjectToGCHandle(a);
        }

        public long MarshallNativeLODTo(float screenRelativeTransitionHeight, float fadeTransitionWidth, long renderers)
        {
            LOD a = new LOD();
            a.screenRelativeTransitionHeight = screenRelativeTransitionHeight;
            a.fadeTransitionWidth = fadeTransitionWidth;
            // Reads the renderers back from the pinned-array handle form that
            // MarshallManagedScriptingLOD produces.
            a.renderers = (Renderer[]) GCHandledObjects.GCHandleToPinnedArrayObject(renderers);

            return GCHandledObjects.ObjectToGCHandle(a);
        }

        /// <summary>
        /// Fills an existing ResourceRequest rather than creating one. The native pointer is set
        /// through the AsyncOperation view of the object, the path arrives as object and is cast to
        /// string, and the requested Type is resolved from the numeric id by TypeInformation.
        /// Nothing happens when dest resolves to null.
        /// </summary>
        public void MarshallNativeResourceRequestTo(long ptr, object path, int typeId, long dest)
        {
            ResourceRequest resourceRequest = (ResourceRequest) GCHandledObjects.GCHandleToObject(dest);

            if (resourceRequest != null)
            {
                ((AsyncOperation) resourceRequest).m_Ptr = new IntPtr(ptr);
                resourceRequest.m_Path = (string) path;
                resourceRequest.m_Type = TypeInformation.GetTypeFromTypeId(typeId);
            }
        }

        /// <summary>
        /// Fills an existing NavMeshPath with its native pointer and corner array; a null dest is
        /// skipped.
        /// </summary>
        public void MarshallNativeNavMashPathTo(long ptr, long corners, long dest)
        {
            NavMeshPath navMeshPath = (NavMeshPath) GCHandledObjects.GCHandleToObject(dest);

            if (navMeshPath != null)
            {
                navMeshPath.m_Ptr = new IntPtr(ptr);
                navMeshPath.m_corners = (Vector3[]) GCHandledObjects.GCHandleToPinnedArrayObject(corners);
            }
        }

        /// <summary>
        /// Writes the pointer into an AnimationState by way of its TrackedReference base, where
        /// m_Ptr is reached; a null dest is skipped.
        /// </summary>
        public void MarshallNativeVoidPtrTo(long ptr, long dest)
        {
            AnimationState animationState = (AnimationState) GCHandledObjects.GCHandleToObject(dest);

            if ((TrackedReference) animationState != null)
            {
                ((TrackedReference) animationState).m_Ptr = new IntPtr(ptr);
            }
        }

        /// <summary>
        /// The hit's vectors arrive as three floats each and are rebuilt here. Example: px, py, pz
        /// = 1, 2, 3 gives m_Point (1, 2, 3). The controller and collider are resolved from GC
        /// handles; a null dest is skipped.
        /// </summary>
        public void MarshallNativeControllerColliderHitTo(
            long controller,
            long collider,
            float px,
            float py,
            float pz,
            float nx,
            float ny,
            float nz,
            float mdx,
            float mdy,
            float mdz,
            float motionLength,
            int push,
            long dest)
        {
            ControllerColliderHit ccHit = (ControllerColliderHit) GCHandledObjects.GCHandleToObject(dest);

            if (ccHit != null)
            {
                ccHit.m_Controller = (CharacterController) GCHandledObjects.GCHandleToObject(controller);
                ccHit.m_Collider = (Collider) GCHandledObjects.GCHandleToObject(collider);
                ccHit.m_Point = new Vector3(px, py, pz);
                ccHit.m_Normal = new Vector3(nx, ny, nz);
                ccHit.m_MoveDirection = new Vector3(mdx, mdy, mdz);
                ccHit.m_MoveLength = motionLength;
                ccHit.m_Push = push;
            }
        }

        /// <summary>
        /// Sets only the native pointer on an existing AsyncOperation.
        /// </summary>
        public void MarshallNativeAsyncOperationPtrTo(long ptr, long dest)
        {
            AsyncOperation op = (AsyncOperation) GCHandledObjects.GCHandleToObject(dest);

            if (op != null)
            {
                op.m_Ptr = new IntPtr(ptr);
            }
        }

        /// <summary>
        /// Writes the backing fields directly, with the prefab resolved from its handle.
        /// </summary>
        public void MarshallNativeMonoTreePrototypeTo(long prefab, float bendFactor, long dest)
        {
            TreePrototype treePrototype = (TreePrototype) GCHandledObjects.GCHandleToObject(dest);

            if (treePrototype != null)
            {
                treePrototype.m_Prefab = (GameObject) GCHandledObjects.GCHandleToObject(prefab);
                treePrototype.m_BendFactor = bendFactor;
            }
        }

        /// <summary>
        /// Builds a new WebCamDevice and returns a new handle. Both names arrive as object and are
        /// cast to string, the kind int is cast to WebCamKind, and resolutions come from a
        /// pinned-array handle.
        /// </summary>
        public long MarshallNativeMonoWebCamDeviceTo(object name, object depthCameraName, int flags, int kind, long resolutions)
        {
            WebCamDevice webCamDevice = new WebCamDevice();

            webCamDevice.m_Name = (string) name;
            webCamDevice.m_DepthCameraName = (string) depthCameraName;
            webCamDevice.m_Flags = flags;
            webCamDevice.m_Kind = (WebCamKind) kind;
            webCamDevice.m_Resolutions = (Resolution[]) GCHandledObjects.GCHandleToPinnedArrayObject(resolutions);

            return GCHandledObjects.ObjectToGCHandle(webCamDevice);
        }

        /// <summary>
        /// Fills an existing Collision. contactCount is stored exactly as passed, separately from
        /// the two contact arrays, which are both read from pinned-array handles.
        /// </summary>
        public void MarshallNativeMonoCollisionTo(float rvx,
            float rvy,
            float rvz,
            float ix,
            float iy,
            float iz,
            long rigidbody,
            long collider,
            int contactCount,
            long recycledContacts,
            long legacyContacts,
            long dest)
        {
            Collision collision = (Collision) GCHandledObjects.GCHandleToObject(dest);

            if (collision != null)
            {
                collision.m_Impulse = new Vector3(ix, iy, iz);
                collision.m_RelativeVelocity = new Vector3(rvx, rvy, rvz);
                collision.m_Rigidbody = (Rigidbody) GCHandledObjects.GCHandleToObject(rigidbody);
                collision.m_Collider = (Collider) GCHandledObjects.GCHandleToObject(collider);
                collision.m_ContactCount = contactCount;
                collision.m_RecycledContacts = (ContactPoint[]) GCHandledObjects.GCHandleToPinnedArrayObject(recycledContacts);
                collision.m_LegacyContacts = (ContactPoint[]) GCHandledObjects.GCHandleToPinnedArrayObject(legacyContacts);
            }
        }

        /// <summary>
        /// All three lightmap textures are resolved from handles as Texture2D.
        /// </summary>
        public void MarshallNativeLightmapDataMonoTo(long light, long dir, long shadowMask, long dest)
        {
            LightmapData lightmapData = (LightmapData) GCHandledObjects.GCHandleToObject(dest);

            if (lightmapData != null)
            {
                lightmapData.m_Light = (Texture2D) GCHandledObjects.GCHandleToObject(light);
                lightmapData.m_Dir = (Texture2D) GCHandledObjects.GCHandleToObject(dir);
                lightmapData.m_ShadowMask = (Texture2D) GCHandledObjects.GCHandleToObject(shadowMask);
            }
        }

        /// <summary>
        /// Reverse of the first detail-prototype callback. Here each color arrives as four separate
        /// floats, not as a ColorWrapper.
        /// </summary>
        public void MarshallNativeMonoDetailPrototype1To(long prototype,
            long prototypeTexture,
            float healthyColorR,
            float healthyColorG,
            float healthyColorB,
            float healthyColorA,
            float dryColorR,
            float dryColorG,
            float dryColorB,
            float dryColorA,
            long dest)
        {
            DetailPrototype detailPrototype = (DetailPrototype) GCHandledObjects.GCHandleToObject(dest);

            if (detailPrototype != null)
            {
                detailPrototype.prototype = (GameObject) GCHandledObjects.GCHandleToObject(prototype);
                detailPrototype.prototypeTexture = (Texture2D) GCHandledObjects.GCHandleToObject(prototypeTexture);
                detailPrototype.healthyColor = new Color(healthyColorR, healthyColorG, healthyColorB, healthyColorA);
                detailPrototype.dryColor = new Color(dryColorR, dryColorG, dryColorB, dryColorA);
            }
        }

        /// <summary>
        /// Reverse of the second detail-prototype callback. Any nonzero usePrototypeMesh becomes
        /// true, and renderMode is cast to DetailRenderMode without a range check, as C# enum casts
        /// allow any int.
        /// </summary>
        public void MarshallNativeMonoDetailPrototype2To(float minWidth,
            float maxWidth,
            float minHeight,
            float maxHeight,
            float noiseSpread,
            float bendFactor,
            int renderMode,
            int usePrototypeMesh,
            long dest)
        {
            DetailPrototype detailPrototype = (DetailPrototype) GCHandledObjects.GCHandleToObject(dest);

            if (detailPrototype != null)
            {
                detailPrototype.minWidth = minWidth;
                detailPrototype.maxWidth = maxWidth;
                detailPrototype.minHeight = minHeight;
                detailPrototype.maxHeight = maxHeight;
                detailPrototype.noiseSpread = noiseSpread;
                detailPrototype.bendFactor = bendFactor;
                detailPrototype.renderMode = (DetailRenderMode) renderMode;
                detailPrototype.usePrototypeMesh = usePrototypeMesh != 0;
            }
        }

        /// <summary>
        /// The wrapper structs are converted back to UnityEngine vectors component by component.
        /// </summary>
        public void MarshallNativeMonoSplatPrototypeTo(long texture, long normalMap, Vector2Wrapper tileSize, Vector2Wrapper tileOffset, Vector4Wrapper specularMetallic, float smoothness, long dest)
        {
            SplatPrototype splatPrototype = (SplatPrototype) GCHandledObjects.GCHandleToObject(dest);

            if (splatPrototype != null)
            {
                splatPrototype.m_Texture = (Texture2D) GCHandledObjects.GCHandleToObject(texture);
                splatPrototype.m_NormalMap = (Texture2D) GCHandledObjects.GCHandleToObject(normalMap);
                splatPrototype.m_TileSize = new Vector2(tileSize.x, tileSize.y);
                splatPrototype.m_TileOffset = new Vector2(tileOffset.x, tileOffset.y);
                splatPrototype.m_SpecularMetallic = new Vector4(specularMetallic.x, specularMetallic.y, specularMetallic.z, specularMetallic.w);
                splatPrototype.m_Smoothness = smoothness;
            }
        }

        /// <summary>
        /// Unlike the fill-in-place methods, this one writes into the value cast from dest and
        /// returns a new handle to the filled value. Callers read the result through the returned
        /// handle.
        /// </summary>
        public long MarshallNativeNavMeshTriangulation(long vertices, long indices, long areas, long dest)
        {
            NavMeshTriangulation navMeshTriangulation = (NavMeshTriangulation) GCHandledObjects.GCHandleToObject(dest);
            navMeshTriangulation.vertices = (Vector3[]) GCHandledObjects.GCHandleToPinnedArrayObject(vertices);
            navMeshTriangulation.indices = (int[]) GCHandledObjects.GCHandleToPinnedArrayObject(indices);
            navMeshTriangulation.areas = (int[]) GCHandledObjects.GCHandleToPinnedArrayObject(areas);

            return GCHandledObjects.ObjectToGCHandle(navMeshTriangulation);
        }

        public long MarshallNativeConstraintSource(long sourceTransform, float sourceWeight)
        {
            // Builds the value with an object initializer, with the transform resolved from its
            // handle, and returns a new handle.
            return GCHandledObjects.ObjectToGCHandle(new ConstraintSource() { sourceTransform = (Transform) GCHandledObjects.GCHandleToObject(sourceTransform), weight = sourceWeight });
        }

        /// <summary>
        /// The wrappers are rebuilt into UnityEngine vectors, while faceId and the int collider are
        /// stored as passed.
        /// </summary>
        public long MarshallNativeRaycastHit(Vector3Wrapper point, Vector3Wrapper normal, uint faceId, float distance, Vector2Wrapper uv, int collider)
        {
            UnityEngine.RaycastHit raycastHit = new RaycastHit();
            raycastHit.m_Point = new Vector3(point.x, point.y, point.z);
            raycastHit.m_Normal = new Vector3(normal.x, normal.y, normal.z);
            raycastHit.m_FaceID = faceId;
            raycastHit.m_Distance = distance;
            raycastHit.m_UV = new Vector2(uv.x, uv.y);
            raycastHit.m_Collider = collider;
            return GCHandledObjects.ObjectToGCHandle(raycastHit);
        }

        /// <summary>
        /// Fills an existing Collision2D. Colliders, rigidbodies and the enabled flag arrive as
        /// plain ints and are stored as is, not resolved as GC handles. Both contact arrays come
        /// from pinned-array handles.
        /// </summary>
        public void MarshallNativeCollision2DTo(int enabled,
            int colliderA,
            int colliderB,
            int rigidbodyA,
            int rigidbodyB,
            float relVelocityX,
            float relVelocityY,
            int contactCount,
            long recycledContacts,
            long legacyContacts,
            long dest)
        {
            Collision2D collision = (Collision2D) GCHandledObjects.GCHandleToObject(dest);

            if (collision != null)
            {
                collision.m_Enabled = enabled;
                collision.m_Collider = colliderA;
                collision.m_OtherCollider = colliderB;
                collision.m_Rigidbody = rigidbodyA;
                collision.m_OtherRigidbody = rigidbodyB;
                collision.m_RelativeVelocity = new Vector2(relVelocityX, relVelocityY);
                collision.m_ContactCount = contactCount;
                collision.m_RecycledContacts = (ContactPoint2D[]) GCHandledObjects.GCHandleToPinnedArrayObject(recycledContacts);
                collision.m_LegacyContacts = (ContactPoint2D[]) GCHandledObjects.GCHandleToPinnedArrayObject(legacyContacts);
            }
        }

        /// <summary>
        /// Reverse of MarshallManagedScriptingCharacterInfo: both rects return to Rect through
        /// ToUnityEngineRect, and the style int is cast to FontStyle.
        /// </summary>
        public long MarshallNativeScriptingCharacterInfoTo(int index, RectWrapper uv, RectWrapper vert, float width, int size, int style, bool flipped)
        {
            CharacterInfo c = new CharacterInfo();
            c.index = index;
            c.uv = ToUnityEngineRect(uv);
            c.vert = ToUnityEngineRect(vert);
            c.width = width;
            c.size = size;
            c.style = (FontStyle) style;
            c.flipped = flipped;

            return GCHandledObjects.ObjectToGCHandle(c);
        }

        /// <summary>
        /// The type int is cast to AnimatorControllerParameterType; the default int stays an int
        /// here, while the managed-to-native direction sends it as a float.
        /// </summary>
        public long MarshallNativeMonoAnimatorControllerParameterTo(string name, int type, float defaultFloat, int defaultInt, bool defaultBool)
        {
            AnimatorControllerParameter c = new AnimatorControllerParameter();
            c.m_Name = name;
            c.m_Type = (AnimatorControllerParameterType) type;
            c.m_DefaultFloat = defaultFloat;
            c.m_DefaultInt = defaultInt;
            c.m_DefaultBool = defaultBool;

            return GCHandledObjects.ObjectToGCHandle(c);
        }

        /// <summary>
        /// The probe is resolved from its handle and paired with the weight in a new blend info,
        /// returned as a new handle.
        /// </summary>
        public long MarshallNativeMonoReflectionProbeBlendInfoTo(long probe, float weight)
        {
            UnityEngine.Rendering.ReflectionProbeBlendInfo c = new UnityEngine.Rendering.ReflectionProbeBlendInfo();
            c.probe = (ReflectionProbe) GCHandledObjects.GCHandleToObject(probe);
            c.weight = weight;

            return GCHandledObjects.ObjectToGCHandle(c);
        }

        /// <summary>
        /// Binds the ITilemap object behind dest to the Tilemap behind the other handle through
        /// SetTilemapInstance; nothing happens when dest resolves to null.
        /// </summary>
        public void MarshallNativeScriptingTilemapProxyTo(long tilemap, long dest)
        {
            ITilemap tilemapInterface = (ITilemap) GCHandledObjects.GCHandleToObject(dest);

            if (tilemapInterface != null)
            {
                tilemapInterface.SetTilemapInstance((UnityEngine.Tilemaps.Tilemap) GCHandledObjects.GCHandleToObject(tilemap));
            }
        }

        public void MarshallNativeClassToStructTo(int intField, long stringField, long dest)
        {
        }

        public long MarshallNativeStructWithStringIntAndFloatTo(long stringField, int intField, float floatField)
        {
            return 0;
        }

        public long MarshallNativeStructWith8ByteAndBoolFieldsTo(long intField, bool bool1, bool bool2, bool bool3)
        {
            return 0;
        }

        /// <summary>
        /// Passing the primitive to ObjectToGCHandle boxes it, so native code receives a handle to
        /// a boxed bool; the next two methods do the same for int and uint.
        /// </summary>
        public long CreateBoxedObjectFromPrimitiveBool(bool value)
        {
            return GCHandledObjects.ObjectToGCHandle(value);
        }

        public long CreateBoxedObjectFromPrimitiveSInt32(int value)
        {
            return GCHandledObjects.ObjectToGCHandle(value);
        }

        public long CreateBoxedObjectFromPrimitiveUInt32(uint value)
        {
            return GCHandledObjects.ObjectToGCHandle(value);
        }

        /// <summary>
        /// Strings cross as GC handles in both directions.
        /// </summary>
        public long ConvertScriptingStringToObject(string value)
        {
            return GCHandledObjects.ObjectToGCHandle(value);
        }

        public string ConvertScriptingObjectToString(long handle)
        {
            // The cast throws InvalidCastException if the handle names a non-string object; if the
            // handle resolves to null, the result is null.
            return (string) GCHandledObjects.GCHandleToObject(handle);
        }

        /// <summary>
        /// The runtime runs a static constructor once, before the class is first used, so both
        /// tables exist before any marshalling call. Dictionary.Add throws on a duplicate key, so
        /// listing a type twice makes this constructor fail and leaves the class unusable.
        /// </summary>
        static Marshalling()
        {
            // Built in a local and assigned to the static field only once it is complete.
            Dictionary<Type, IIntPtrMarshaler> intPtrMarshallers = new Dictionary<Type, IIntPtrMarshaler>();

            // Each entry pairs one exact runtime type with its marshaler. A new pointer-wrapping
            // type needs its own line here, or an entry in the base-class table if all its
            // subclasses should share one marshaler.
            intPtrMarshallers.Add(typeof(RectOffset), new RectOffsetIntPtrMarshaler());
            intPtrMarshallers.Add(typeof(AnimationState), new AnimationStateIntPtrMarshaler());
            intPtrMarshallers.Add(typeof(AnimationCurve), new AnimationCurveIntPtrMarshaler());
            intPtrMarshallers.Add(typeof(Coroutine), new CoroutineIntPtrMarshaler());
            intPtrMarshallers.Add(typeof(UnityEngine.Event), new EventIntPtrMarshaler());
            intPtrMarshallers.Add(typeof(Gradient), new GradientIntPtrMarshaler());
            intPtrMarshallers.Add(typeof(MaterialPropertyBlock), new PropertySheetIntPtrMarshaler());
            intPtrMarshallers.Add(typeof(GUIStyleState), new GUIStyleStateIntPtrMarshaler());
            intPtrMarshallers.Add(typeof(GUIStyle), new GUIStyleIntPtrMarshaler());
            intPtrMarshallers.Add(typeof(UnityEngine.Yoga.YogaNode), new YogaNodeIntPtrMarshaler());
            intPtrMarshallers.Add(typeof(ObjectGUIState), new ObjectGUIStateIntPtrMarshaler());

            intPtrMarshallers.Add(typeof(NavMeshPath), new NavMeshPathIntPtrMarshaler());
            // AsyncOperation has its own entry, and its subclasses such as ResourceRequest and the
            // asset-bundle requests are listed separately, because the exact lookup does not match
            // base types.
            intPtrMarshallers.Add(typeof(AsyncOperation), new AsyncOperationIntPtrMarshaler());
            intPtrMarshallers.Add(typeof(ComputeBuffer), new ComputeBufferIntPtrMarshaler());
            intPtrMarshallers.Add(typeof(AssetBundleRequest), new AssetBundleRequestIntPtrMarshaler());
            intPtrMarshallers.Add(typeof(AssetBundleCreateRequest), new AssetBundleCreateRequestIntPtrMarshaler());
            intPtrMarshallers.Add(typeof(AssetBundleRecompressOperation), new AssetBundleRecompressOperationIntPtrMarshaler());
            intPtrMarshallers.Add(typeof(TouchScreenKeyboard), new TouchScreenKeyboardIntPtrMarshaler());
            intPtrMarshallers.Add(typeof(TextGenerator), new TextGeneratorIntPtrMarshaler());
            intPtrMarshallers.Add(typeof(CommandBuffer), new RenderingCommandBufferIntPtrMarshaler());

            intPtrMarshallers.Add(typeof(ResourceRequest), new ResourceRequestIntPtrMarshaler());
            intPtrMarshallers.Add(typeof(UnityWebRequest), new UnityWebRequestIntPtrMarshaler());
            intPtrMarshallers.Add(typeof(ConnectionSimulatorConfigInternal), new ConnectionSimulatorConfigInternalIntPtrMarshaler());
            intPtrMarshallers.Add(typeof(ConnectionConfigInternal), new ConnectionConfigInternalIntPtrMarshaler());
            intPtrMarshallers.Add(typeof(HostTopologyInternal), new HostTopologyInternalIntPtrMarshaler());
            intPtrMarshallers.Add(typeof(GlobalConfigInternal), new GlobalConfigInternalIntPtrMarshaler());
            intPtrMarshallers.Add(typeof(CullingGroup), new CullingGroupIntPtrMarshaler());
            intPtrMarshallers.Add(typeof(HumanPoseHandler), new HumanPoseHandlerIntPtrMarshaler());

            intPtrMarshallers.Add(typeof(CustomEventData), new CustomEventDataIntPtrMarshaler());
            intPtrMarshallers.Add(typeof(RemoteConfigSettings), new RemoteConfigSettingsIntPtrMarshaler());
            intPtrMarshallers.Add(typeof(Ping), new PingIntPtrMarshaler());

            // Sampler and CustomSampler need separate entries for the same exact-type reason.
            intPtrMarshallers.Add(typeof(Sampler), new ProfilingSamplerIntPtrMarshaler());
            intPtrMarshallers.Add(typeof(CustomSampler), new ProfilingCustomSamplerIntPtrMarshaler());
            intPtrMarshallers.Add(typeof(Recorder), new ProfilingRecorderIntPtrMarshaler());

            // AR/VR
            intPtrMarshallers.Add(typeof(IntegratedSubsystemDescriptor), new SubsystemDescriptorBaseIntPtrMarshaler());
            intPtrMarshallers.Add(typeof(Subsystem), new SubsystemIntPtrMarshaler());

            // Examples
            intPtrMarshallers.Add(typeof(XRExampleSubsystemDescriptor), new XRExampleSubsystemDescriptorIntPtrMarshaler());
            intPtrMarshallers.Add(typeof(XRExampleSubsystem), new XRExampleSubsystemIntPtrMarshaler());

            // Session
            intPtrMarshallers.Add(typeof(XRSessionSubsystemDescriptor), new XRSessionSubsystemDescriptorIntPtrMarshaler());
            intPtrMarshallers.Add(typeof(XRSessionSubsystem), new XRSessionSubsystemIntPtrMarshaler());

            // Camera
            intPtrMarshallers.Add(typeof(XRCameraSubsystemDescriptor), new XRCameraSubsystemDescriptorIntPtrMarshaler());
            intPtrMarshallers.Add(typeof(XRCameraSubsystem), new XRCameraSubsystemIntPtrMarshaler());

            // Depth
            intPtrMarshallers.Add(typeof(XRDepthSubsystemDescriptor), new XRDepthSubsystemDescriptorIntPtrMarshaler());
            intPtrMarshallers.Add(typeof(XRDepthSubsystem), new XRDepthSubsystemIntPtrMarshaler());

            // Display
            intPtrMarshallers.Add(typeof(XRDisplaySubsystemDescriptor), new XRDisplaySubsystemDescriptorIntPtrMarshaler());
            intPtrMarshallers.Add(typeof(XRDisplaySubsystem), new XRDisplaySubsystemIntPtrMarshaler());

            // Plane
            intPtrMarshallers.Add(typeof(XRPlaneSubsystemDescriptor), new XRPlaneSubsystemDescriptorIntPtrMarshaler());
            intPtrMarshallers.Add(typeof(XRPlaneSubsystem), new XRPlaneSubsystemIntPtrMarshaler());

            // Raycast
            intPtrMarshallers.Add(typeof(XRRaycastSubsystemDescriptor), new XRRaycastSubsystemDescriptorIntPtrMarshaler());
            intPtrMarshallers.Add(typeof(XRRaycastSubsystem), new XRRaycastSubsystemIntPtrMarshaler());

            // Mesh
            intPtrMarshallers.Add(typeof(XRMeshSubsystemDescriptor), new XRMeshSubsystemDescriptorIntPtrMarshaler());
            intPtrMarshallers.Add(typeof(XRMeshSubsystem), new XRMeshSubsystemIntPtrMarshaler());

            // Input
            intPtrMarshallers.Add(typeof(XRInputSubsystemDescriptor), new XRInputSubsystemDescriptorIntPtrMarshaler());

            intPtrMarshallers.Add(typeof(GestureRecognizer), new GestureRecognizerIntPtrMarshaler());
            intPtrMarshallers.Add(typeof(WorldAnchorStore), new WorldAnchorStoreIntPtrMarshaler());
            intPtrMarshallers.Add(typeof(VideoCapture), new VideoCaptureIntPtrMarshaler());
            intPtrMarshallers.Add(typeof(PhotoCapture), new PhotoCaptureIntPtrMarshaler());
            intPtrMarshallers.Add(typeof(PhotoCaptureFrame), new PhotoCaptureFrameIntPtrMarshaler());
            intPtrMarshallers.Add(typeof(WorldAnchorTransferBatch), new WorldAnchorTransferBatchIntPtrMarshaler());
            intPtrMarshallers.Add(typeof(SurfaceObserver), new SurfaceObserverIntPtrMarshaler());

            // Video
            intPtrMarshallers.Add(typeof(VideoPlayback), new VideoPlaybackIntPtrMarshaler());
            intPtrMarshallers.Add(typeof(VideoPlaybackMgr), new VideoPlaybackMgrIntPtrMarshaler());

            // The static field is assigned only after every entry has been added.
            _intPtrMarshallers = intPtrMarshallers;

            // Consulted only after an exact-type miss. Its marshalers are shared singletons,
            // because one instance serves every matching subclass.
            Dictionary<Type, IIntPtrMarshaler> baseClassIntPtrMarshallers = new Dictionary<Type, IIntPtrMarshaler>();
            baseClassIntPtrMarshallers.Add(typeof(DownloadHandler), DownloadHandlerIntPtrMarshaler.Instance);
            baseClassIntPtrMarshallers.Add(typeof(UploadHandler), UploadHandlerIntPtrMarshaler.Instance);
            // An object whose runtime type is exactly UnityWebRequestAsyncOperation has no
            // exact-table key, so the scan finds it here; the AsyncOperation entry above matches
            // only its own exact type.
            baseClassIntPtrMarshallers.Add(typeof(UnityWebRequestAsyncOperation), UnityWebRequestAsyncOperationIntPtrMarshaler.Instance);
            _baseClassIntPtrMarshallers = baseClassIntPtrMarshallers;
        }
    }
}
