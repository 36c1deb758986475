/*
 * Lets native code read and write the m_CachedPtr field of a UnityEngine.Object. The object can be
 * given directly, or as a GC handle that the GC variants resolve first.
 */
using System;
using UnityEngine;
using UnityEngine.Scripting;

namespace WinRTBridge
{
    [Preserve]
    public sealed class UnityEngineObjectTools : BridgeInterface.IUnityEngineObjectTools
    {
        public Int64 ScriptingObjectGetReferenceDataCachedPtr(System.Object objectWrapper)
        {
            // The cast throws InvalidCastException for an object that is not a UnityEngine.Object.
            return ((UnityEngine.Object)objectWrapper).m_CachedPtr.ToInt64();
        }

        public void ScriptingObjectSetReferenceDataCachedPtr(System.Object objectWrapper, Int64 cachedPtr)
        {
            ((UnityEngine.Object)objectWrapper).m_CachedPtr = new IntPtr(cachedPtr);
        }

        public Int64 ScriptingObjectGetReferenceDataCachedPtrGC(Int64 objectWrapper)
        {
            // Resolves the handle, then reuses the object-based getter. The setter below does the
            // same.
            return ScriptingObjectGetReferenceDataCachedPtr(GCHandledObjects.GCHandleToObject(objectWrapper));
        }

        public void ScriptingObjectSetReferenceDataCachedPtrGC(Int64 objectWrapper, Int64 cachedPtr)
        {
            ScriptingObjectSetReferenceDataCachedPtr(GCHandledObjects.GCHandleToObject(objectWrapper), cachedPtr);
        }
    }
}
