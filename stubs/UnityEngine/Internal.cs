// Stand-in for the engine's managed assembly (UnityEngine.CoreModule): the types that the bridge
// looks up by name or hands its callbacks to. Plain: they keep what they are handed.
using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace UnityEngine.Internal
{
    // Renamed to $Metadata after compiling (see UnityEngine.csproj).
    public static class _Metadata
    {
        static readonly IntPtr s_Block = Marshal.AllocHGlobal(IntPtr.Size);

        // The player reads 0 as a failure to load, so this hands back a live native block.
        public static IntPtr Load()
        {
            return s_Block;
        }
    }

    // Renamed to $MethodUtility after compiling (see UnityEngine.csproj). The player, not the
    // bridge, calls these through the function table; the bodies are plain.
    public static unsafe class _MethodUtility
    {
        public static IntPtr GetUnityType(int id, IntPtr methodPtr) { return IntPtr.Zero; }
        public static long CreateInstance(IntPtr managedHandle, UIntPtr argument) { return -1; }
        public static long CreateInstanceAndInvokeDefaultConstructor(IntPtr managedHandle, UIntPtr argument, long* exception) { *exception = -1; return -1; }
        public static long InvokeDefaultConstructor(long instance) { return instance; }
        public static long InvokeMethod(long instance, long* args, IntPtr methodPtr) { return -1; }
        public static long InvokeMethodBoolean(long instance, long arg, IntPtr unityMethod) { return -1; }
        public static long InvokeMethodInt32(long instance, long arg, IntPtr unityMethod) { return -1; }
        public static long InvokeMethodInt64(long instance, long arg, IntPtr unityMethod) { return -1; }
        public static long InvokeMethodSingle(long instance, long arg, IntPtr unityMethod) { return -1; }
        public static long InvokeMethodDouble(long instance, long arg, IntPtr unityMethod) { return -1; }
        public static long InvokeMethodString(long instance, long arg, IntPtr unityMethod) { return -1; }
        public static long InvokeMethodClass(long instance, long arg, IntPtr unityMethod) { return -1; }
        public static bool GetFieldBoolean(long instance, IntPtr getterMethodPtr) { return false; }
        public static void SetFieldBoolean(long instance, bool value, IntPtr setterMethodPtr) { }
        public static float GetFieldSingle(long instance, IntPtr getterMethodPtr) { return 0; }
        public static void SetFieldSingle(long instance, float value, IntPtr setterMethodPtr) { }
        public static float GetFieldStruct(long instance, int index, IntPtr getterMethodPtr) { return 0; }
        public static void SetFieldStruct(long instance, float value, int index, IntPtr setterMethodPtr) { }
        public static int GetFieldInt32(long instance, IntPtr getterMethodPtr) { return 0; }
        public static void SetFieldInt32(long instance, int value, IntPtr setterMethodPtr) { }
        public static long GetFieldInt64(long instance, IntPtr getterMethodPtr) { return 0; }
        public static void SetFieldInt64(long instance, long value, IntPtr setterMethodPtr) { }
        public static void SetFieldObject(long instance, long value, IntPtr setterMethodPtr) { }
    }
}

namespace UnityEngineInternal
{
    public delegate void FastCallExceptionHandler(Exception ex);
    public delegate MethodInfo GetMethodDelegate(Type classType, string methodName, bool searchBaseTypes, bool instanceMethod, Type[] methodParamTypes);

    public static class ScriptingUtils
    {
        public delegate object GCHandleToObjectDelegate(IntPtr handle);

        public static GCHandleToObjectDelegate s_GCHandleToObject;
        public static GetMethodDelegate _getMethodDelegate;

        public static void SetupGCHandleToObjectCallback(GCHandleToObjectDelegate callback)
        {
            s_GCHandleToObject = callback;
        }
    }
}

namespace UnityEngineInternal.Video
{
    public class VideoPlayback { public IntPtr m_Ptr; }
    public class VideoPlaybackMgr { public IntPtr m_Ptr; }
}
