/*
 * Gets and sets the native handle of a Sharing.WorldAnchorTransferBatch, which is stored in
 * m_NativePtr. Each method casts the untyped object first, so a wrong type throws
 * InvalidCastException.
 */
using System;
using UnityEngine;
using WinRTBridge;
using UnityEngine.XR.WSA.Sharing;

namespace WinRTBridge
{
    class WorldAnchorTransferBatchIntPtrMarshaler : IIntPtrMarshaler
    {
        public void SetIntPtr(object o, IntPtr ptr)
        {
            UnityEngine.XR.WSA.Sharing.WorldAnchorTransferBatch _o = (UnityEngine.XR.WSA.Sharing.WorldAnchorTransferBatch)o;
            // Writes the handle as given and accepts a zero pointer unchecked.
            _o.m_NativePtr = ptr;
        }
        public IntPtr GetIntPtr(object o)
        {
            UnityEngine.XR.WSA.Sharing.WorldAnchorTransferBatch _o = (UnityEngine.XR.WSA.Sharing.WorldAnchorTransferBatch)o;
            return _o.m_NativePtr;
        }
    }
}
