/*
 * Bridges a PhotoCapture object's native handle, held in m_NativePtr, to IIntPtrMarshaler callers.
 * Each method casts the object first, and null fails on the field access.
 */
using System;
using UnityEngine;
using WinRTBridge;
using UnityEngine.XR.WSA.WebCam;

namespace WinRTBridge
{
    class PhotoCaptureIntPtrMarshaler : IIntPtrMarshaler
    {
        public void SetIntPtr(object o, IntPtr ptr)
        {
            UnityEngine.XR.WSA.WebCam.PhotoCapture _o = (UnityEngine.XR.WSA.WebCam.PhotoCapture)o;
            _o.m_NativePtr = ptr;
        }
        public IntPtr GetIntPtr(object o)
        {
            UnityEngine.XR.WSA.WebCam.PhotoCapture _o = (UnityEngine.XR.WSA.WebCam.PhotoCapture)o;
            return _o.m_NativePtr;
        }
    }
}
