// Stand-in for the engine's managed assembly (UnityEngine.CoreModule), namespace UnityEngine: the
// types and fields that src/ reads and writes, written from how src/ uses them. It holds state and
// lets the bridge run; it does not play the engine.
using System;
using System.Threading;
using UnityEngineInternal;

namespace UnityEngine
{
    public class Object
    {
        static int s_LastInstanceID;

        public IntPtr m_CachedPtr;
        /// <summary>
        /// Ids here come from a process-wide counter, so objects get 1, 2, 3 in order of
        /// construction. In Unity, the engine assigns instance ids in native code.
        /// </summary>
        readonly int m_InstanceID = Interlocked.Increment(ref s_LastInstanceID);

        public int GetInstanceID()
        {
            return m_InstanceID;
        }
    }

    /// <summary>
    /// Derives straight from Object here; in Unity, MonoBehaviour sits under Behaviour and
    /// Component.
    /// </summary>
    public class MonoBehaviour : Object
    {
        // Kept where the engine invokes it when a fast call throws.
        public static FastCallExceptionHandler s_FastCallExceptionHandler;

        public static void SetupFastCallExceptionHandler(FastCallExceptionHandler handler)
        {
            s_FastCallExceptionHandler = handler;
        }
    }

    public class ScriptableObject : Object { }
    public class GameObject : Object { }
    /// <summary>
    /// Transform, Renderer, Collider, Rigidbody and ReflectionProbe derive from Object directly
    /// here. In Unity they are components, and there CharacterController derives from Collider.
    /// </summary>
    public class Transform : Object { }
    public class Texture : Object { }
    public class Texture2D : Texture { }
    public class Sprite : Object { }
    public class Renderer : Object { }
    public class Collider : Object { }
    public class CharacterController : Object { }
    public class Rigidbody : Object { }
    public class ReflectionProbe : Object { }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }

    public class AnimationCurve
    {
        public IntPtr m_Ptr;

        /// <summary>
        /// Leaves m_Ptr zero here, while Unity's parameterless constructor allocates a native
        /// curve.
        /// </summary>
        public AnimationCurve() { }

        public AnimationCurve(IntPtr ptr)
        {
            m_Ptr = ptr;
        }
    }

    public class AsyncOperation { public IntPtr m_Ptr; }
    public class ResourceRequest : AsyncOperation
    {
        public string m_Path;
        public Type m_Type;
    }
    public class AssetBundleRequest : AsyncOperation { }
    public class AssetBundleCreateRequest : AsyncOperation { }
    public class AssetBundleRecompressOperation : AsyncOperation { }

    public class ComputeBuffer { public IntPtr m_Ptr; }
    public class Coroutine { public IntPtr m_Ptr; }
    public class CullingGroup { public IntPtr m_Ptr; }
    public class GUIStyle { public IntPtr m_Ptr; }
    public class GUIStyleState { public IntPtr m_Ptr; }
    public class Gradient { public IntPtr m_Ptr; }
    public class HumanPoseHandler { public IntPtr m_Ptr; }
    public class ObjectGUIState { public IntPtr m_Ptr; }
    public class Ping { public IntPtr m_Ptr; }
    public class MaterialPropertyBlock { public IntPtr m_Ptr; }
    public class RectOffset { public IntPtr m_Ptr; }
    public class RemoteConfigSettings { public IntPtr m_Ptr; }
    public class TextGenerator { public IntPtr m_Ptr; }
    public class TouchScreenKeyboard { public IntPtr m_Ptr; }
    public class TrackedReference { public IntPtr m_Ptr; }
    public class AnimationState : TrackedReference { }

    // The engine drops its GUI and event roots here; the stand-in counts the calls.
    public class Event
    {
        public static int s_CleanupRootsCalls;

        public IntPtr m_Ptr;

        public static void CleanupRoots()
        {
            s_CleanupRootsCalls++;
        }
    }

    public class GUI
    {
        public static int s_CleanupRootsCalls;

        public static void CleanupRoots()
        {
            s_CleanupRootsCalls++;
        }
    }

    public struct AnimatorStateInfo
    {
        public int m_Hash;
        public float m_Time;
    }

    public struct AnimatorClipInfo
    {
        public int m_ClipId;
        public float m_Weight;
    }

    public struct Color32
    {
        public byte r, g, b, a;
    }

    public struct PropertyName
    {
        public int id;
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    public struct Vector4
    {
        public float x, y, z, w;

        public Vector4(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static implicit operator Color(Vector4 v)
        {
            return new Color(v.x, v.y, v.z, v.w);
        }
    }

    // Sixteen floats, stored row by row.
    public struct Matrix4x4
    {
        /// <summary>
        /// Fields are declared row by row here, so in memory m01 follows m00. Unity's Matrix4x4
        /// declares them column by column (m00, m10, m20, m30, m01, ...), so a block copied from
        /// one layout reads as transposed in the other.
        /// </summary>
        public float m00, m01, m02, m03;
        public float m10, m11, m12, m13;
        public float m20, m21, m22, m23;
        public float m30, m31, m32, m33;

        public static Matrix4x4 zero
        {
            get { return new Matrix4x4(); }
        }

        public Matrix4x4 transpose
        {
            get
            {
                return new Matrix4x4
                {
                    m00 = m00, m01 = m10, m02 = m20, m03 = m30,
                    m10 = m01, m11 = m11, m12 = m21, m13 = m31,
                    m20 = m02, m21 = m12, m22 = m22, m23 = m32,
                    m30 = m03, m31 = m13, m32 = m23, m33 = m33
                };
            }
        }

        public Vector4 GetRow(int index)
        {
            switch (index)
            {
                case 0: return new Vector4(m00, m01, m02, m03);
                case 1: return new Vector4(m10, m11, m12, m13);
                case 2: return new Vector4(m20, m21, m22, m23);
                case 3: return new Vector4(m30, m31, m32, m33);
                default: throw new IndexOutOfRangeException("Invalid matrix row index " + index);
            }
        }
    }

    public struct Rect
    {
        float m_XMin, m_YMin, m_Width, m_Height;

        public Rect(float x, float y, float width, float height)
        {
            m_XMin = x;
            m_YMin = y;
            m_Width = width;
            m_Height = height;
        }

        public float xMin { get { return m_XMin; } }
        public float yMin { get { return m_YMin; } }
        public float width { get { return m_Width; } }
        public float height { get { return m_Height; } }
    }

    public struct LOD
    {
        public float screenRelativeTransitionHeight;
        public float fadeTransitionWidth;
        public Renderer[] renderers;
    }

    public struct CharacterInfo
    {
        public int index;
        public Rect uv;
        public Rect vert;
        public float width;
        public int size;
        public FontStyle style;
        public bool flipped;
    }

    public struct RaycastHit
    {
        public Vector3 m_Point;
        public Vector3 m_Normal;
        public uint m_FaceID;
        public float m_Distance;
        public Vector2 m_UV;
        public int m_Collider;
    }

    public struct WebCamDevice
    {
        public string m_Name;
        public string m_DepthCameraName;
        public int m_Flags;
        public WebCamKind m_Kind;
        public Resolution[] m_Resolutions;
    }

    /// <summary>
    /// These are empty here, so they hold no data and each marshals as one byte. Unity's versions
    /// carry fields, such as width, height and refresh rate for Resolution, and origin and
    /// direction for Ray.
    /// </summary>
    public struct Resolution { }
    public struct ContactPoint { }
    public struct ContactPoint2D { }
    public struct Plane { }
    public struct Ray { }
    public struct Touch { }

    public class AnimationEvent
    {
        public float m_Time;
        public string m_FunctionName;
        public string m_StringParameter;
        public Object m_ObjectReferenceParameter;
        public float m_FloatParameter;
        public int m_IntParameter;
        public int m_MessageOptions;
        public AnimationEventSource m_Source;
        public AnimationState m_StateSender;
        public AnimatorStateInfo m_AnimatorStateInfo;
        public AnimatorClipInfo m_AnimatorClipInfo;
    }

    public class WaitForSeconds { public float m_Seconds; }

    public class LightmapData
    {
        public Texture2D m_Light;
        public Texture2D m_Dir;
        public Texture2D m_ShadowMask;
    }

    public class TreePrototype
    {
        public GameObject m_Prefab;
        public float m_BendFactor;

        public GameObject prefab { get { return m_Prefab; } }
        public float bendFactor { get { return m_BendFactor; } }
    }

    public class DetailPrototype
    {
        public GameObject prototype;
        public Texture2D prototypeTexture;
        public Color healthyColor;
        public Color dryColor;
        public float minWidth, maxWidth, minHeight, maxHeight;
        public float noiseSpread;
        public float bendFactor;
        public DetailRenderMode renderMode;
        public bool usePrototypeMesh;
    }

    public class SplatPrototype
    {
        public Texture2D m_Texture;
        public Texture2D m_NormalMap;
        public Vector2 m_TileSize;
        public Vector2 m_TileOffset;
        public Vector4 m_SpecularMetallic;
        public float m_Smoothness;
    }

    public class AnimatorControllerParameter
    {
        public string m_Name;
        public AnimatorControllerParameterType m_Type;
        public float m_DefaultFloat;
        public int m_DefaultInt;
        public bool m_DefaultBool;
    }

    public class ControllerColliderHit
    {
        public CharacterController m_Controller;
        public Collider m_Collider;
        public Vector3 m_Point;
        public Vector3 m_Normal;
        public Vector3 m_MoveDirection;
        public float m_MoveLength;
        public int m_Push;
    }

    public class Collision
    {
        public Vector3 m_Impulse;
        public Vector3 m_RelativeVelocity;
        public Rigidbody m_Rigidbody;
        public Collider m_Collider;
        public int m_ContactCount;
        public ContactPoint[] m_RecycledContacts;
        public ContactPoint[] m_LegacyContacts;
    }

    public class Collision2D
    {
        public int m_Enabled;
        public int m_Collider;
        public int m_OtherCollider;
        public int m_Rigidbody;
        public int m_OtherRigidbody;
        public Vector2 m_RelativeVelocity;
        public int m_ContactCount;
        public ContactPoint2D[] m_RecycledContacts;
        public ContactPoint2D[] m_LegacyContacts;
    }

    public class GUIContent
    {
        public string text;
        public string tooltip;
        public Texture image;
    }

    /// <summary>
    /// These enums have no members here, unlike Unity's; FontStyle there has Normal, Bold, Italic
    /// and BoldAndItalic. Any int still casts to them, so values pass through unnamed.
    /// </summary>
    public enum AnimationEventSource { }
    public enum AnimatorControllerParameterType { }
    public enum DetailRenderMode { }
    public enum FontStyle { }
    public enum WebCamKind { }
}

namespace UnityEngine.Scripting
{
    public class PreserveAttribute : Attribute { }
}

namespace UnityEngine.Events
{
    // Only has to exist: Utils.cs imports the namespace.
    public class UnityEvent { }
}
