/*
 * Gives IIntPtrMarshaler callers access to a CullingGroup's m_Ptr native handle. Each method casts
 * the untyped object first, then reads or assigns the field.
 */
using System;
using UnityEngine;
using WinRTBridge;

namespace WinRTBridge
{
    class CullingGroupIntPtrMarshaler : IIntPtrMarshaler
    {
        public void SetIntPtr(object o, IntPtr ptr)
        {
            UnityEngine.CullingGroup _o = (UnityEngine.CullingGroup)o;
            _o.m_Ptr = ptr;
        }
        public IntPtr GetIntPtr(object o)
        {
            UnityEngine.CullingGroup _o = (UnityEngine.CullingGroup)o;
            return _o.m_Ptr;
        }
    }
}
