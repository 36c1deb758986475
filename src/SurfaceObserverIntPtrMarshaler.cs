/*
 * Exposes a SurfaceObserver's native handle, which is stored in m_Observer rather than m_Ptr. Each
 * method casts the untyped argument before touching the field.
 */
using System;
using UnityEngine;
using WinRTBridge;
using UnityEngine.XR.WSA;

namespace WinRTBridge
{
    class SurfaceObserverIntPtrMarshaler : IIntPtrMarshaler
    {
        public void SetIntPtr(object o, IntPtr ptr)
        {
            UnityEngine.XR.WSA.SurfaceObserver _o = (UnityEngine.XR.WSA.SurfaceObserver)o;
            // Assigning the field drops the previous handle without releasing it.
            _o.m_Observer = ptr;
        }
        public IntPtr GetIntPtr(object o)
        {
            UnityEngine.XR.WSA.SurfaceObserver _o = (UnityEngine.XR.WSA.SurfaceObserver)o;
            return _o.m_Observer;
        }
    }
}
