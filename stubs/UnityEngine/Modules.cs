// Stand-in for the engine's managed assembly (UnityEngine.CoreModule): the module types outside
// namespace UnityEngine that src/ reads and writes, each holding only the fields src/ uses.
using System;

namespace UnityEngine.AI
{
    public class NavMeshPath
    {
        public IntPtr m_Ptr;
        public Vector3[] m_corners;
    }

    public struct NavMeshTriangulation
    {
        public Vector3[] vertices;
        public int[] indices;
        public int[] areas;
    }
}

namespace UnityEngine.Analytics
{
    public class CustomEventData { public IntPtr m_Ptr; }
}

namespace UnityEngine.Animations
{
    public struct ConstraintSource
    {
        public Transform sourceTransform;
        public float weight;
    }
}

namespace UnityEngine.Playables
{
    public struct PlayableHandle
    {
        public IntPtr m_Handle;
        public int m_Version;
    }
}

namespace UnityEngine.Profiling
{
    public class Sampler { public IntPtr m_Ptr; }
    public class CustomSampler : Sampler { }
    public class Recorder { public IntPtr m_Ptr; }
}

namespace UnityEngine.Rendering
{
    public class CommandBuffer { public IntPtr m_Ptr; }

    public struct ReflectionProbeBlendInfo
    {
        public ReflectionProbe probe;
        public float weight;
    }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequest { public IntPtr m_Ptr; }
    public class DownloadHandler { public IntPtr m_Ptr; }
    public class UploadHandler { public IntPtr m_Ptr; }
    public class ConnectionConfigInternal { public IntPtr m_Ptr; }
    public class ConnectionSimulatorConfigInternal { public IntPtr m_Ptr; }
    public class HostTopologyInternal { public IntPtr m_Ptr; }
    public class GlobalConfigInternal { public IntPtr m_Ptr; }
    public class UnityWebRequestAsyncOperation : AsyncOperation { }
}

namespace UnityEngine.Tilemaps
{
    public class Tilemap { }

    public class ITilemap
    {
        public Tilemap m_Tilemap;

        public void SetTilemapInstance(Tilemap tilemap)
        {
            m_Tilemap = tilemap;
        }
    }

    public struct TileData
    {
        public Sprite sprite;
        public Color color;
        public Matrix4x4 transform;
        public GameObject gameObject;
        public TileFlags flags;
    }

    public struct TileAnimationData
    {
        public Sprite[] animatedSprites;
        public float animationSpeed;
        public float animationStartTime;
    }

    /// <summary>
    /// TileFlags declares no members in this stub, unlike Unity's, which names flags such as
    /// LockColor and LockTransform.
    /// </summary>
    public enum TileFlags { }
}

namespace UnityEngine.Yoga
{
    public class YogaNode { public IntPtr _ygNode; }
}

namespace UnityEngine.Experimental
{
    public class IntegratedSubsystemDescriptor { public IntPtr m_Ptr; }
    public class IntegratedSubsystem { public IntPtr m_Ptr; }
    public class Subsystem : IntegratedSubsystem { }
}

namespace UnityEngine.Experimental.XR
{
    public class XRExampleSubsystem : IntegratedSubsystem { }
    public class XRSessionSubsystem : IntegratedSubsystem { }
    public class XRCameraSubsystem : IntegratedSubsystem { }
    public class XRDepthSubsystem : IntegratedSubsystem { }
    public class XRDisplaySubsystem : IntegratedSubsystem { }
    public class XRPlaneSubsystem : IntegratedSubsystem { }
    public class XRRaycastSubsystem : IntegratedSubsystem { }
    public class XRMeshSubsystem : IntegratedSubsystem { }

    public class XRExampleSubsystemDescriptor : IntegratedSubsystemDescriptor { }
    public class XRSessionSubsystemDescriptor : IntegratedSubsystemDescriptor { }
    public class XRCameraSubsystemDescriptor : IntegratedSubsystemDescriptor { }
    public class XRDepthSubsystemDescriptor : IntegratedSubsystemDescriptor { }
    public class XRDisplaySubsystemDescriptor : IntegratedSubsystemDescriptor { }
    public class XRPlaneSubsystemDescriptor : IntegratedSubsystemDescriptor { }
    public class XRRaycastSubsystemDescriptor : IntegratedSubsystemDescriptor { }
    public class XRMeshSubsystemDescriptor : IntegratedSubsystemDescriptor { }
    public class XRInputSubsystemDescriptor : IntegratedSubsystemDescriptor { }
}

namespace UnityEngine.XR.WSA
{
    public class SurfaceObserver { public IntPtr m_Observer; }
}

namespace UnityEngine.XR.WSA.Input
{
    public class GestureRecognizer { public IntPtr m_Recognizer; }
}

namespace UnityEngine.XR.WSA.Persistence
{
    public class WorldAnchorStore { public IntPtr m_NativePtr; }
}

namespace UnityEngine.XR.WSA.Sharing
{
    public class WorldAnchorTransferBatch { public IntPtr m_NativePtr; }
}

namespace UnityEngine.XR.WSA.WebCam
{
    public class PhotoCapture { public IntPtr m_NativePtr; }
    public class PhotoCaptureFrame { public IntPtr m_NativePtr; }
    public class VideoCapture { public IntPtr m_NativePtr; }
}
