/*
 * Reads and writes the native handle stored in an AnimationCurve's m_Ptr field. The untyped object
 * is cast first, so a wrong type throws InvalidCastException and null throws
 * NullReferenceException.
 */
using System;
using UnityEngine;
using WinRTBridge;

namespace WinRTBridge
{
    class AnimationCurveIntPtrMarshaler : IIntPtrMarshaler
    {
        public void SetIntPtr(object o, IntPtr ptr)
        {
            UnityEngine.AnimationCurve _o = (UnityEngine.AnimationCurve)o;
            _o.m_Ptr = ptr;
        }
        public IntPtr GetIntPtr(object o)
        {
            UnityEngine.AnimationCurve _o = (UnityEngine.AnimationCurve)o;
            return _o.m_Ptr;
        }
    }
}
