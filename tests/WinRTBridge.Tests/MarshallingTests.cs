/*
 * Exercises the bridge's Marshalling interface, taken from Player's shared bridge, in four tests.
 * The first moves native pointers into and out of wrapper objects' pointer fields. The second
 * unpacks managed engine structs into per-type callbacks, the third fills managed objects from
 * native values, and the fourth boxes primitives and strings behind handles. Objects cross the
 * boundary as long GC handles made and resolved by Player.Handle and Player.Object, and in every
 * call below -1 stands for a missing object. The callbacks must be registered with
 * SetupMarshalCallbacks before the MarshallManaged calls that feed them, and they report into the
 * sent dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using BridgeInterface;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Analytics;
using UnityEngine.Animations;
using UnityEngine.Experimental.XR;
using UnityEngine.Networking;
using UnityEngine.Playables;
using UnityEngine.Profiling;
using UnityEngine.Rendering;
using UnityEngine.Tilemaps;
using WinRTBridge;
using Xunit;

namespace BridgeTests
{
    public class MarshallingTests
    {
        /// <summary>
        /// An empty subclass with no registration of its own, so pointer marshaling for it can only
        /// succeed through its DownloadHandler base.
        /// </summary>
        class FileDownloadHandler : DownloadHandler { }

        /// <summary>
        /// Reading Player.Bridge runs Player's static constructor first, which installs the
        /// exception handler and logger, loads the test assembly and registers the array types
        /// before any marshaling call is made.
        /// </summary>
        static IMarshalling Marshalling { get { return Player.Bridge.Marshalling; } }

        [Fact]
        public unsafe void NativePointersMoveIntoTheWrappersPointerField()
        {
            var m = Marshalling;
            var curve = new AnimationCurve();
            // This overload takes the object itself and writes the value into its m_Ptr field; the
            // getter on the next lines reads the same field back, so one value checks both
            // directions.
            m.MarshalNativePtrIntoFirstField(curve, 0x11);
            Assert.Equal(new IntPtr(0x11), curve.m_Ptr);
            Assert.Equal(0x11, m.MarshalFirstFieldIntoNativePtr(curve));

            // Registered types that take their marshaler's accessors from its base marshaler.
            var camera = new XRCameraSubsystem();
            var descriptor = new XRInputSubsystemDescriptor();
            var request = new AssetBundleRequest();
            var sampler = new CustomSampler();
            // The GC variants take a handle instead of the object and resolve it before touching
            // the field. Each of the four types gets a distinct value (0x21 to 0x24), so an
            // accessor writing into the wrong object would show up in the combined assertion.
            m.MarshalNativePtrIntoFirstFieldGC(Player.Handle(camera), 0x21);
            m.MarshalNativePtrIntoFirstFieldGC(Player.Handle(descriptor), 0x22);
            m.MarshalNativePtrIntoFirstFieldGC(Player.Handle(request), 0x23);
            m.MarshalNativePtrIntoFirstFieldGC(Player.Handle(sampler), 0x24);
            // Casting each IntPtr to int lets the four pointer fields be compared against a plain
            // int array in one assertion, in the same order as the writes.
            Assert.Equal(new[] { 0x21, 0x22, 0x23, 0x24 }, new[] { camera.m_Ptr, descriptor.m_Ptr, request.m_Ptr, sampler.m_Ptr }.Select(p => (int)p));
            Assert.Equal(0x21, m.MarshalFirstFieldIntoNativePtrGC(Player.Handle(camera)));

            // Types with no entry of their own, matched by their base class.
            var download = new FileDownloadHandler();
            var operation = new UnityWebRequestAsyncOperation();
            // One object is checked by reading its field directly and the other through the
            // getter, so base-class matching is covered in both directions.
            m.MarshalNativePtrIntoFirstField(download, 0x31);
            m.MarshalNativePtrIntoFirstField(operation, 0x32);
            Assert.Equal(new IntPtr(0x31), download.m_Ptr);
            Assert.Equal(0x32, m.MarshalFirstFieldIntoNativePtr(operation));

            // Logged is a shared static list that earlier tests may have filled, so it is emptied
            // here to make the two-entry check below count only this block's messages.
            Player.Logged.Clear();
            // A string has no pointer field to match. Neither call throws, the getter returns 0,
            // and exactly two messages reach the logger: one naming NotSupportedException and one
            // naming the getter and System.String.
            m.MarshalNativePtrIntoFirstField("text", 0x41);
            Assert.Equal(0, m.MarshalFirstFieldIntoNativePtr("text"));
            Assert.Collection(Player.Logged,
                message => Assert.Contains("Type: System.NotSupportedException", message),
                message => Assert.Contains("AdditionalInfo:MarshalFirstFieldIntoNativePtr type: System.String", message));

            // The bridge hands out raw unmanaged function pointers; the setter takes (handle,
            // value) and the getter takes a handle and returns a long. Calling them with curve's
            // handle overwrites the 0x11 written above with 0x51, just as a native caller would.
            var set = (delegate* unmanaged<long, long, void>)m.GetMarshalNativePtrIntoFirstFieldDelegatePtr();
            var get = (delegate* unmanaged<long, long>)m.GetMarshalFirstFieldIntoNativePtrDelegatePtr();
            long handle = Player.Handle(curve);
            set(handle, 0x51);
            Assert.Equal(new IntPtr(0x51), curve.m_Ptr);
            Assert.Equal(0x51, get(handle));
        }

        /// <summary>
        /// Maps each callback's label to the values it last received. A later call with the same
        /// label replaces the earlier entry, and the three placeholder callbacks all share one
        /// label.
        /// </summary>
        readonly Dictionary<string, object[]> sent = new Dictionary<string, object[]>();

        /// <summary>
        /// params packs the arguments in the callback's own order, so each expected array below
        /// must list them in that same order, with the Marshall call's second argument first.
        /// </summary>
        void Record(string name, params object[] values)
        {
            sent[name] = values;
        }

        [Fact]
        public void ManagedObjectsGoToTheirCallbacksInOrder()
        {
            var m = Marshalling;
            // The callbacks are positional and must match the bridge's parameter list slot for
            // slot. Handle arguments are turned back into objects with Player.Object, array
            // handles with Player.ArrayOf, and the two struct pointers are copied out with
            // Marshal.PtrToStructure, so the assertions can compare the very instances and values
            // passed in.
            m.SetupMarshalCallbacks(
                (t, time, function, text, reference, f, i, options, source, sender) => Record("event", t, time, function, text, Player.Object(reference), f, i, options, source, Player.Object(sender)),
                (t, state, clip) => Record("event infos", t, Marshal.PtrToStructure<AnimatorStateInfo>(new IntPtr(state)), Marshal.PtrToStructure<AnimatorClipInfo>(new IntPtr(clip))),
                (t, height, fade, renderers) => Record("lod", t, height, fade, Player.ArrayOf(renderers)),
                (t, ptr, corners) => Record("path", t, ptr, Player.ArrayOf(corners)),
                (t, light, dir, mask) => Record("lightmap", t, Player.Object(light), Player.Object(dir), Player.Object(mask)),
                (t, prefab, bend) => Record("tree", t, Player.Object(prefab), bend),
                (t, prototype, texture, healthy, dry) => Record("detail", t, Player.Object(prototype), Player.Object(texture), healthy, dry),
                (t, a, b, c, d, e, f, mode, mesh) => Record("detail sizes", t, a, b, c, d, e, f, mode, mesh),
                (t, texture, normal, size, offset, specular, smoothness) => Record("splat", t, Player.Object(texture), Player.Object(normal), size, offset, specular, smoothness),
                (t, index, uv, vert, width, size, style, flipped) => Record("character", t, index, uv, vert, width, size, style, flipped),
                (t, name, type, f, i, b) => Record("parameter", t, name, type, f, i, b),
                (t, vertices, indices, areas) => Record("triangulation", t, Player.ArrayOf(vertices), Player.ArrayOf(indices), Player.ArrayOf(areas)),
                (t, transform, weight) => Record("constraint", t, Player.Object(transform), weight),
                (t, handle, version) => Record("playable", t, handle, version),
                t => Record("unused", t), t => Record("unused", t), t => Record("unused", t),
                (t, sprite, color, row0, row1, row2, row3, gameObject, flags) => Record("tile", t, Player.Object(sprite), color, row0, row1, row2, row3, Player.Object(gameObject), flags),
                (t, sprites, speed, start) => Record("tile animation", t, Player.ArrayOf(sprites), speed, start),
                (t, point, normal, face, distance, uv, collider) => Record("hit", t, point, normal, face, distance, uv, collider));

            var reference = new GameObject();
            var sender = new AnimationState();
            var state = new AnimatorStateInfo { m_Hash = 5, m_Time = 0.5f };
            var clip = new AnimatorClipInfo { m_ClipId = 6, m_Weight = 0.75f };
            // One event feeds two callbacks: its scalar fields go to "event", and its
            // AnimatorStateInfo and AnimatorClipInfo go by pointer to "event infos". The 7 is the
            // id each callback receives first.
            m.MarshalManagedMonoAnimationEvent(Player.Handle(new AnimationEvent
            {
                m_Time = 1.5f, m_StringParameter = "s", m_ObjectReferenceParameter = reference, m_FloatParameter = 2.5f, m_IntParameter = 3,
                m_MessageOptions = 4, m_Source = (AnimationEventSource)1, m_StateSender = sender, m_AnimatorStateInfo = state, m_AnimatorClipInfo = clip
            }), 7);
            // The id arrives as a long (7L), the function name, never set on the event, arrives as
            // an empty string, and the enum source arrives as the plain int 1.
            Assert.Equal(new object[] { 7L, 1.5f, "", "s", reference, 2.5f, 3, 4, 1, sender }, sent["event"]);
            Assert.Equal(new object[] { 7L, state, clip }, sent["event infos"]);

            var renderers = new[] { new Renderer() };
            // Assert.Equal on the recorded array needs the renderers array that ArrayOf resolves
            // to hold the same elements as the original; the id 1 arrives as 1L.
            m.MarshallManagedScriptingLOD(Player.Handle(new LOD { screenRelativeTransitionHeight = 0.5f, fadeTransitionWidth = 0.1f, renderers = renderers }), 1);
            Assert.Equal(new object[] { 1L, 0.5f, 0.1f, renderers }, sent["lod"]);

            var corners = new[] { new Vector3(1, 2, 3) };
            // The path's native pointer arrives widened to a long (0x60L) beside its corners
            // array.
            m.MarshallManagedMonoNavMeshPath(Player.Handle(new NavMeshPath { m_Ptr = new IntPtr(0x60), m_corners = corners }), 2);
            Assert.Equal(new object[] { 2L, 0x60L, corners }, sent["path"]);

            // A -1 handle for these four types reaches no callback: the key check right after
            // finds only the four labels recorded so far.
            m.MarshallManagedLightmapDataMono(-1, 3);
            m.MarshallManagedMonoTreePrototype(-1, 3);
            m.MarshallManagedMonoDetailPrototype(-1, 3);
            m.MarshallManagedMonoSplatPrototype(-1, 3);
            Assert.Equal(new[] { "event", "event infos", "lod", "path" }, sent.Keys);

            Texture2D light = new Texture2D(), dir = new Texture2D(), mask = new Texture2D();
            m.MarshallManagedLightmapDataMono(Player.Handle(new LightmapData { m_Light = light, m_Dir = dir, m_ShadowMask = mask }), 3);
            Assert.Equal(new object[] { 3L, light, dir, mask }, sent["lightmap"]);

            var prefab = new GameObject();
            m.MarshallManagedMonoTreePrototype(Player.Handle(new TreePrototype { m_Prefab = prefab, m_BendFactor = 0.3f }), 4);
            Assert.Equal(new object[] { 4L, prefab, 0.3f }, sent["tree"]);

            m.MarshallManagedMonoDetailPrototype(Player.Handle(new DetailPrototype
            {
                prototype = prefab, prototypeTexture = light, healthyColor = new Color(0.1f, 0.2f, 0.3f, 0.4f), dryColor = new Color(0.5f, 0.6f, 0.7f, 0.8f),
                minWidth = 1, maxWidth = 2, minHeight = 3, maxHeight = 4, noiseSpread = 5, bendFactor = 6, renderMode = (DetailRenderMode)2, usePrototypeMesh = true
            }), 5);
            // The detail prototype is split across two callbacks. Colors arrive as ColorWrapper
            // structs with matching channels, the render mode arrives as the int 2, and the bool
            // usePrototypeMesh arrives as the int 1.
            Assert.Equal(new object[] { 5L, prefab, light, new ColorWrapper { r = 0.1f, g = 0.2f, b = 0.3f, a = 0.4f }, new ColorWrapper { r = 0.5f, g = 0.6f, b = 0.7f, a = 0.8f } }, sent["detail"]);
            Assert.Equal(new object[] { 5L, 1f, 2f, 3f, 4f, 5f, 6f, 2, 1 }, sent["detail sizes"]);

            m.MarshallManagedMonoSplatPrototype(Player.Handle(new SplatPrototype
            {
                m_Texture = light, m_NormalMap = dir, m_TileSize = new Vector2(1, 2), m_TileOffset = new Vector2(3, 4), m_SpecularMetallic = new Vector4(5, 6, 7, 8), m_Smoothness = 0.9f
            }), 6);
            // Vector2 and Vector4 values arrive as wrapper structs with the same components in the
            // same order.
            Assert.Equal(new object[] { 6L, light, dir, new Vector2Wrapper { x = 1, y = 2 }, new Vector2Wrapper { x = 3, y = 4 }, new Vector4Wrapper { x = 5, y = 6, z = 7, w = 8 }, 0.9f }, sent["splat"]);

            m.MarshallManagedScriptingCharacterInfo(Player.Handle(new CharacterInfo { index = 65, uv = new Rect(2, 3, 10, 4), vert = new Rect(0, 1, 8, 9), width = 7.5f, size = 12, style = (FontStyle)1, flipped = true }), 7);
            // Each Rect arrives as a RectWrapper of minimum corner and size: Rect(2, 3, 10, 4)
            // becomes m_XMin 2, m_YMin 3, m_Width 10, m_Height 4. The FontStyle arrives as the int
            // 1.
            Assert.Equal(new object[] { 7L, 65, new RectWrapper { m_XMin = 2, m_YMin = 3, m_Width = 10, m_Height = 4 }, new RectWrapper { m_XMin = 0, m_YMin = 1, m_Width = 8, m_Height = 9 }, 7.5f, 12, 1, true }, sent["character"]);

            m.MarshallManagedAnimatorControllerParameter(Player.Handle(new AnimatorControllerParameter { m_Name = "Speed", m_Type = (AnimatorControllerParameterType)3, m_DefaultFloat = 1.5f, m_DefaultInt = 16777217, m_DefaultBool = true }), 8);
            // The default int reaches the callback as a float. 16777217 is 2^24 + 1, which a float
            // cannot hold, so it arrives rounded to 16777216f; the parameter type arrives as the
            // int 3.
            Assert.Equal(new object[] { 8L, "Speed", 3, 1.5f, 16777216f, true }, sent["parameter"]);

            m.MarshallManagedHPlayable(Player.Handle(new PlayableHandle { m_Handle = new IntPtr(0x90), m_Version = 2 }), 9);
            // The playable's handle pointer is widened to a long (0x90L) and its version arrives
            // as the int 2.
            Assert.Equal(new object[] { 9L, 0x90L, 2 }, sent["playable"]);

            int[] indices = { 0, 1, 2 };
            m.MarshalManagedNavMeshTriangulation(Player.Handle(new NavMeshTriangulation { vertices = corners, indices = indices }), 10);
            // areas was never set on the triangulation, so its slot arrives as null while the
            // other two arrays arrive intact.
            Assert.Equal(new object[] { 10L, corners, indices, null }, sent["triangulation"]);

            var transform = new Transform();
            m.MarshalManagedConstraintSource(Player.Handle(new ConstraintSource { sourceTransform = transform, weight = 0.25f }), 11);
            Assert.Equal(new object[] { 11L, transform, 0.25f }, sent["constraint"]);

            // CountingMatrix stores 0 to 15 in memory order, so each value's position is visible.
            // The matrix arrives as four ColorWrapper values of four consecutive floats: the first
            // is (0, 1, 2, 3) and the last (12, 13, 14, 15), as the rows sequence below builds
            // with r, g, b, a = 4r to 4r+3.
            var matrix = Player.CountingMatrix();
            var sprite = new Sprite();
            m.MarshalManagedTileData(Player.Handle(new TileData { sprite = sprite, color = new Color(1, 0, 0, 1), transform = matrix, gameObject = prefab, flags = (TileFlags)3 }), 12);
            var rows = Enumerable.Range(0, 4).Select(r => (object)new ColorWrapper { r = 4 * r, g = 4 * r + 1, b = 4 * r + 2, a = 4 * r + 3 });
            // The color (1, 0, 0, 1) arrives as a ColorWrapper with only r and a set, and the
            // flags arrive as the int 3.
            Assert.Equal(new object[] { 12L, sprite, new ColorWrapper { r = 1, a = 1 } }.Concat(rows).Concat(new object[] { prefab, 3 }), sent["tile"]);

            var sprites = new[] { sprite };
            m.MarshalManagedTileAnimationData(Player.Handle(new TileAnimationData { animatedSprites = sprites, animationSpeed = 2, animationStartTime = 0.5f }), 13);
            // The animation speed, set as 2, arrives as the float 2f.
            Assert.Equal(new object[] { 13L, sprites, 2f, 0.5f }, sent["tile animation"]);

            m.MarshalManagedRaycastHit(Player.Handle(new RaycastHit { m_Point = new Vector3(1, 2, 3), m_Normal = new Vector3(0, 1, 0), m_FaceID = 4, m_Distance = 5.5f, m_UV = new Vector2(0.5f, 0.25f), m_Collider = 77 }), 14);
            // The face id arrives as the uint 4u, and the collider arrives as the int 77 it was
            // given.
            Assert.Equal(new object[] { 14L, new Vector3Wrapper { x = 1, y = 2, z = 3 }, new Vector3Wrapper { y = 1 }, 4u, 5.5f, new Vector2Wrapper { x = 0.5f, y = 0.25f }, 77 }, sent["hit"]);

            // These getters return their value directly instead of calling back, and for a -1
            // handle each of them returns 0, as the last four assertions check.
            Assert.Equal(0x70, m.MarshallGetManagedCoroutinePtr(Player.Handle(new Coroutine { m_Ptr = new IntPtr(0x70) })));
            Assert.Equal(0x71, m.MarshallGetManagedUserCustomEventPtr(Player.Handle(new CustomEventData { m_Ptr = new IntPtr(0x71) })));
            Assert.Equal(0x72, m.MarshallGetManagedRemoteConfigSettingsPtr(Player.Handle(new RemoteConfigSettings { m_Ptr = new IntPtr(0x72) })));
            Assert.Equal(1.25f, m.MarshallGetManagedWaitForSecondsWait(Player.Handle(new WaitForSeconds { m_Seconds = 1.25f })));
            Assert.Equal(0, m.MarshallGetManagedCoroutinePtr(-1));
            Assert.Equal(0, m.MarshallGetManagedUserCustomEventPtr(-1));
            Assert.Equal(0, m.MarshallGetManagedRemoteConfigSettingsPtr(-1));
            Assert.Equal(0, m.MarshallGetManagedWaitForSecondsWait(-1));
        }

        /// <summary>
        /// The public fields of an engine object, in declaration order.
        /// </summary>
        static object[] Fields(object o)
        {
            // GetFields() with no arguments returns public fields only, so private state is never
            // compared. Each expected array below is written in the order these fields come back.
            return o.GetType().GetFields().Select(f => f.GetValue(o)).ToArray();
        }

        /// <summary>
        /// For a struct T the cast unboxes a copy, so changes made through the result never reach
        /// the object behind the handle.
        /// </summary>
        static T From<T>(long handle)
        {
            return (T)Player.Object(handle);
        }

        [Fact]
        public unsafe void NativeValuesFillManagedObjects()
        {
            var m = Marshalling;
            var reference = new GameObject();
            var sender = new AnimationState();
            var state = new AnimatorStateInfo { m_Hash = 5, m_Time = 0.5f };
            var clip = new AnimatorClipInfo { m_ClipId = 6, m_Weight = 0.75f };
            // The state and clip structs are passed as raw addresses of the locals, and the bridge
            // copies them into the event. The second argument, the function name, shows up as the
            // event's second field.
            var animationEvent = From<AnimationEvent>(m.MarshallNativeMonoAnimationEventTo(1.5f, "Fire", "s", Player.Handle(reference), 2.5f, 3, 4, 1, Player.Handle(sender), (long)&state, (long)&clip));
            Assert.Equal(new object[] { 1.5f, "Fire", "s", reference, 2.5f, 3, 4, (AnimationEventSource)1, sender, state, clip }, Fields(animationEvent));

            var renderers = new[] { new Renderer() };
            // Assert.Same shows LOD.renderers holds the very array behind the handle made by
            // ArrayToGCHandle, not a copy of it.
            Assert.Same(renderers, From<LOD>(m.MarshallNativeLODTo(0.5f, 0.1f, GCHandledObjects.ArrayToGCHandle(renderers))).renderers);

            var request = new ResourceRequest();
            // The resource type travels as the integer id Player.TypeId gives for it and comes
            // back as the Type itself.
            m.MarshallNativeResourceRequestTo(0x80, "Levels/One", Player.TypeId(typeof(Texture2D)), Player.Handle(request));
            Assert.Equal(new object[] { new IntPtr(0x80), "Levels/One", typeof(Texture2D) }, new object[] { request.m_Ptr, request.m_Path, request.m_Type });

            var corners = new[] { new Vector3(1, 2, 3) };
            var path = new NavMeshPath();
            m.MarshallNativeNavMashPathTo(0x81, GCHandledObjects.ArrayToGCHandle(corners), Player.Handle(path));
            Assert.Equal(new object[] { new IntPtr(0x81), corners }, Fields(path));

            var animationState = new AnimationState();
            m.MarshallNativeVoidPtrTo(0x82, Player.Handle(animationState));
            var operation = new AsyncOperation();
            m.MarshallNativeAsyncOperationPtrTo(0x83, Player.Handle(operation));
            Assert.Equal(new[] { new IntPtr(0x82), new IntPtr(0x83) }, new[] { animationState.m_Ptr, operation.m_Ptr });

            var controller = new CharacterController();
            var collider = new Collider();
            var controllerHit = new ControllerColliderHit();
            // The nine floats after the two handles fill three Vector3 fields in groups of three,
            // (1, 2, 3), (4, 5, 6) and (7, 8, 9); then 10 becomes the float 10f and 11 stays an
            // int.
            m.MarshallNativeControllerColliderHitTo(Player.Handle(controller), Player.Handle(collider), 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, Player.Handle(controllerHit));
            Assert.Equal(new object[] { controller, collider, new Vector3(1, 2, 3), new Vector3(4, 5, 6), new Vector3(7, 8, 9), 10f, 11 }, Fields(controllerHit));

            var prefab = new GameObject();
            var tree = new TreePrototype();
            m.MarshallNativeMonoTreePrototypeTo(Player.Handle(prefab), 0.3f, Player.Handle(tree));
            Assert.Equal(new object[] { prefab, 0.3f }, new object[] { tree.prefab, tree.bendFactor });

            var resolutions = new Resolution[2];
            // The device is created fresh and returned as a handle, with kind 1 converted to
            // (WebCamKind)1 and the resolutions field holding the same array instance that was
            // passed in.
            Assert.Equal(new object[] { "cam", "depth", 2, (WebCamKind)1, resolutions }, Fields(Player.Object(m.MarshallNativeMonoWebCamDeviceTo("cam", "depth", 2, 1, GCHandledObjects.ArrayToGCHandle(resolutions)))));

            var rigidbody = new Rigidbody();
            ContactPoint[] recycled = new ContactPoint[2], legacy = new ContactPoint[1];
            var collision = new Collision();
            m.MarshallNativeMonoCollisionTo(1, 2, 3, 4, 5, 6, Player.Handle(rigidbody), Player.Handle(collider), 2, GCHandledObjects.ArrayToGCHandle(recycled), GCHandledObjects.ArrayToGCHandle(legacy), Player.Handle(collision));
            // The six floats arrive in the order 1 to 6, but the first public field holds the
            // second triple (4, 5, 6) and the next holds (1, 2, 3). The count 2 and both contact
            // arrays follow, the arrays as the same instances.
            Assert.Equal(new object[] { new Vector3(4, 5, 6), new Vector3(1, 2, 3), rigidbody, collider, 2, recycled, legacy }, Fields(collision));

            ContactPoint2D[] recycled2D = new ContactPoint2D[1], legacy2D = new ContactPoint2D[3];
            var collision2D = new Collision2D();
            m.MarshallNativeCollision2DTo(1, 2, 3, 4, 5, 0.5f, 1.5f, 1, GCHandledObjects.ArrayToGCHandle(recycled2D), GCHandledObjects.ArrayToGCHandle(legacy2D), Player.Handle(collision2D));
            // The five ints fill the first five fields and the floats 0.5 and 1.5 become a single
            // Vector2; the count 1 and both arrays follow.
            Assert.Equal(new object[] { 1, 2, 3, 4, 5, new Vector2(0.5f, 1.5f), 1, recycled2D, legacy2D }, Fields(collision2D));

            Texture2D light = new Texture2D(), dir = new Texture2D(), mask = new Texture2D();
            var lightmap = new LightmapData();
            m.MarshallNativeLightmapDataMonoTo(Player.Handle(light), Player.Handle(dir), Player.Handle(mask), Player.Handle(lightmap));
            Assert.Equal(new object[] { light, dir, mask }, Fields(lightmap));

            var detail = new DetailPrototype();
            m.MarshallNativeMonoDetailPrototype1To(Player.Handle(prefab), Player.Handle(light), 0.1f, 0.2f, 0.3f, 0.4f, 0.5f, 0.6f, 0.7f, 0.8f, Player.Handle(detail));
            // The second call fills the rest of the prototype the first call began. Mode 2 becomes
            // (DetailRenderMode)2, and the final int 7 reads back as true, so any nonzero value
            // counts as true here.
            m.MarshallNativeMonoDetailPrototype2To(1, 2, 3, 4, 5, 6, 2, 7, Player.Handle(detail));
            Assert.Equal(new object[] { prefab, light, new Color(0.1f, 0.2f, 0.3f, 0.4f), new Color(0.5f, 0.6f, 0.7f, 0.8f), 1f, 2f, 3f, 4f, 5f, 6f, (DetailRenderMode)2, true }, Fields(detail));

            var splat = new SplatPrototype();
            m.MarshallNativeMonoSplatPrototypeTo(Player.Handle(light), Player.Handle(dir), new Vector2Wrapper { x = 1, y = 2 }, new Vector2Wrapper { x = 3, y = 4 }, new Vector4Wrapper { x = 5, y = 6, z = 7, w = 8 }, 0.9f, Player.Handle(splat));
            Assert.Equal(new object[] { light, dir, new Vector2(1, 2), new Vector2(3, 4), new Vector4(5, 6, 7, 8), 0.9f }, Fields(splat));

            // The triangulation is a struct: the filled copy comes back under a new handle.
            int[] indices = { 0, 1, 2 }, areas = { 1 };
            long original = Player.Handle(new NavMeshTriangulation());
            var triangulation = From<NavMeshTriangulation>(m.MarshallNativeNavMeshTriangulation(GCHandledObjects.ArrayToGCHandle(corners), GCHandledObjects.ArrayToGCHandle(indices), GCHandledObjects.ArrayToGCHandle(areas), original));
            Assert.Equal(new object[] { corners, indices, areas }, Fields(triangulation));
            // The original handle still resolves to a triangulation with null vertices, so the
            // bridge filled a separate copy and left the boxed original untouched.
            Assert.Null(From<NavMeshTriangulation>(original).vertices);

            var transform = new Transform();
            Assert.Equal(new object[] { transform, 0.6f }, Fields(Player.Object(m.MarshallNativeConstraintSource(Player.Handle(transform), 0.6f))));
            // A -1 transform handle leaves sourceTransform null, yet the weight is still set.
            Assert.Equal(new object[] { null, 0.6f }, Fields(Player.Object(m.MarshallNativeConstraintSource(-1, 0.6f))));

            Assert.Equal(new object[] { new Vector3(1, 2, 3), new Vector3(0, 1, 0), 4u, 5.5f, new Vector2(0.5f, 0.25f), 77 },
                Fields(Player.Object(m.MarshallNativeRaycastHit(new Vector3Wrapper { x = 1, y = 2, z = 3 }, new Vector3Wrapper { y = 1 }, 4, 5.5f, new Vector2Wrapper { x = 0.5f, y = 0.25f }, 77))));

            // The second RectWrapper leaves m_XMin at its default 0, which matches Rect(0, 1, 8,
            // 9) in the expected fields.
            Assert.Equal(new object[] { 65, new Rect(2, 3, 10, 4), new Rect(0, 1, 8, 9), 7.5f, 12, (FontStyle)1, true },
                Fields(Player.Object(m.MarshallNativeScriptingCharacterInfoTo(65, new RectWrapper { m_XMin = 2, m_YMin = 3, m_Width = 10, m_Height = 4 }, new RectWrapper { m_YMin = 1, m_Width = 8, m_Height = 9 }, 7.5f, 12, 1, true))));

            // The type arrives as the int 3 and becomes (AnimatorControllerParameterType)3; the
            // int default 2 is kept as an int.
            Assert.Equal(new object[] { "Speed", (AnimatorControllerParameterType)3, 1.5f, 2, true }, Fields(Player.Object(m.MarshallNativeMonoAnimatorControllerParameterTo("Speed", 3, 1.5f, 2, true))));

            var probe = new ReflectionProbe();
            Assert.Equal(new object[] { probe, 0.2f }, Fields(Player.Object(m.MarshallNativeMonoReflectionProbeBlendInfoTo(Player.Handle(probe), 0.2f))));

            var tilemap = new Tilemap();
            var tilemapProxy = new ITilemap();
            m.MarshallNativeScriptingTilemapProxyTo(Player.Handle(tilemap), Player.Handle(tilemapProxy));
            // The proxy keeps a reference to the same Tilemap instance rather than a copy.
            Assert.Same(tilemap, tilemapProxy.m_Tilemap);

            // A null destination is left alone.
            m.MarshallNativeResourceRequestTo(1, "p", 0, -1);
            // Each of these calls passes -1 as its destination, and several pass -1 for source
            // handles and arrays as well. The test only requires that none of them throws.
            m.MarshallNativeNavMashPathTo(1, -1, -1);
            m.MarshallNativeVoidPtrTo(1, -1);
            m.MarshallNativeControllerColliderHitTo(-1, -1, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, -1);
            m.MarshallNativeAsyncOperationPtrTo(1, -1);
            m.MarshallNativeMonoTreePrototypeTo(-1, 1, -1);
            m.MarshallNativeMonoCollisionTo(1, 2, 3, 4, 5, 6, -1, -1, 0, -1, -1, -1);
            m.MarshallNativeCollision2DTo(1, 2, 3, 4, 5, 6, 7, 0, -1, -1, -1);
            m.MarshallNativeLightmapDataMonoTo(-1, -1, -1, -1);
            m.MarshallNativeMonoDetailPrototype1To(-1, -1, 1, 2, 3, 4, 5, 6, 7, 8, -1);
            m.MarshallNativeMonoDetailPrototype2To(1, 2, 3, 4, 5, 6, 0, 0, -1);
            m.MarshallNativeMonoSplatPrototypeTo(-1, -1, new Vector2Wrapper(), new Vector2Wrapper(), new Vector4Wrapper(), 0, -1);
            m.MarshallNativeScriptingTilemapProxyTo(-1, -1);
        }

        [Fact]
        public void PrimitivesAndStringsGetHandles()
        {
            var m = Marshalling;
            // Each method boxes its argument as its own type. Assert.Equal against an object
            // compares types as well as values, so 5u passes only if the box holds a uint.
            Assert.Equal(true, Player.Object(m.CreateBoxedObjectFromPrimitiveBool(true)));
            Assert.Equal(-5, Player.Object(m.CreateBoxedObjectFromPrimitiveSInt32(-5)));
            Assert.Equal(5u, Player.Object(m.CreateBoxedObjectFromPrimitiveUInt32(5u)));
            // Each call allocates its own handle, so two boxes of the same value never share one.
            Assert.NotEqual(m.CreateBoxedObjectFromPrimitiveSInt32(1), m.CreateBoxedObjectFromPrimitiveSInt32(1));

            // The round trip keeps the non-ASCII é unchanged.
            Assert.Equal("héllo", m.ConvertScriptingObjectToString(m.ConvertScriptingStringToObject("héllo")));
            Assert.Null(m.ConvertScriptingObjectToString(-1));
            // A handle to a boxed int is not converted to text; the cast inside the bridge throws
            // InvalidCastException.
            Assert.Throws<InvalidCastException>(() => m.ConvertScriptingObjectToString(Player.Handle(3)));
        }
    }
}
