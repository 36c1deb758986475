/*
 * Gets and sets the m_Ptr native handle of an AnimationState. Any object passed in must be an
 * AnimationState, or the cast throws before the field is touched.
 */
using System;
using UnityEngine;
using WinRTBridge;

namespace WinRTBridge
{
    class AnimationStateIntPtrMarshaler : IIntPtrMarshaler
    {
        public void SetIntPtr(object o, IntPtr ptr)
        {
            UnityEngine.AnimationState _o = (UnityEngine.AnimationState)o;
            _o.m_Ptr = ptr;
        }
        public IntPtr GetIntPtr(object o)
        {
            UnityEngine.AnimationState _o = (UnityEngine.AnimationState)o;
            return _o.m_Ptr;
        }
    }
}
