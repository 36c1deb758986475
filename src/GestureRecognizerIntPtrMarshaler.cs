/*
 * Exposes a GestureRecognizer's native handle, which is held in m_Recognizer rather than m_Ptr.
 * Callers see the same IIntPtrMarshaler shape as every other marshaler.
 */
using System;
using UnityEngine;
using WinRTBridge;
using UnityEngine.XR.WSA.Input;

namespace WinRTBridge
{
    class GestureRecognizerIntPtrMarshaler : IIntPtrMarshaler
    {
        public void SetIntPtr(object o, IntPtr ptr)
        {
            UnityEngine.XR.WSA.Input.GestureRecognizer _o = (UnityEngine.XR.WSA.Input.GestureRecognizer)o;
            // Assigning the field replaces any earlier handle without releasing it.
            _o.m_Recognizer = ptr;
        }
        public IntPtr GetIntPtr(object o)
        {
            UnityEngine.XR.WSA.Input.GestureRecognizer _o = (UnityEngine.XR.WSA.Input.GestureRecognizer)o;
            return _o.m_Recognizer;
        }
    }
}
