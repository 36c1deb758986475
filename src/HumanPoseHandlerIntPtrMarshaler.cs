/*
 * Gets and sets the m_Ptr native handle of a HumanPoseHandler. The untyped object is cast first,
 * so an argument of any other type throws InvalidCastException.
 */
using System;
using UnityEngine;
using WinRTBridge;

namespace WinRTBridge
{
    class HumanPoseHandlerIntPtrMarshaler : IIntPtrMarshaler
    {
        public void SetIntPtr(object o, IntPtr ptr)
        {
            UnityEngine.HumanPoseHandler _o = (UnityEngine.HumanPoseHandler)o;
            _o.m_Ptr = ptr;
        }
        public IntPtr GetIntPtr(object o)
        {
            UnityEngine.HumanPoseHandler _o = (UnityEngine.HumanPoseHandler)o;
            return _o.m_Ptr;
        }
    }
}
