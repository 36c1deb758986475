/*
 * Moves a native handle into or out of the m_NativePtr field of a Persistence.WorldAnchorStore.
 * This type keeps its handle in m_NativePtr rather than m_Ptr.
 */
using System;
using UnityEngine;
using WinRTBridge;
using UnityEngine.XR.WSA.Persistence;

namespace WinRTBridge
{
    class WorldAnchorStoreIntPtrMarshaler : IIntPtrMarshaler
    {
        public void SetIntPtr(object o, IntPtr ptr)
        {
            UnityEngine.XR.WSA.Persistence.WorldAnchorStore _o = (UnityEngine.XR.WSA.Persistence.WorldAnchorStore)o;
            // The cast above throws for any other type, and the assignment replaces the earlier
            // handle.
            _o.m_NativePtr = ptr;
        }
        public IntPtr GetIntPtr(object o)
        {
            UnityEngine.XR.WSA.Persistence.WorldAnchorStore _o = (UnityEngine.XR.WSA.Persistence.WorldAnchorStore)o;
            return _o.m_NativePtr;
        }
    }
}
