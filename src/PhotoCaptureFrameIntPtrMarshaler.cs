/*
 * Reads and writes a PhotoCaptureFrame's native handle, which lives in m_NativePtr rather than
 * m_Ptr. The untyped argument is cast first, so a wrong type throws.
 */
using System;
using UnityEngine;
using WinRTBridge;
using UnityEngine.XR.WSA.WebCam;

namespace WinRTBridge
{
    class PhotoCaptureFrameIntPtrMarshaler : IIntPtrMarshaler
    {
        public void SetIntPtr(object o, IntPtr ptr)
        {
            UnityEngine.XR.WSA.WebCam.PhotoCaptureFrame _o = (UnityEngine.XR.WSA.WebCam.PhotoCaptureFrame)o;
            // The new handle replaces the old one outright.
            _o.m_NativePtr = ptr;
        }
        public IntPtr GetIntPtr(object o)
        {
            UnityEngine.XR.WSA.WebCam.PhotoCaptureFrame _o = (UnityEngine.XR.WSA.WebCam.PhotoCaptureFrame)o;
            return _o.m_NativePtr;
        }
    }
}
