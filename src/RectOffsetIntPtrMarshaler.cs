/*
 * Stores or fetches the m_Ptr native handle of a RectOffset, casting the untyped object first so a
 * wrong type throws.
 */
using System;
using UnityEngine;
using WinRTBridge;

namespace WinRTBridge
{
    class RectOffsetIntPtrMarshaler : IIntPtrMarshaler
    {
        public void SetIntPtr(object o, IntPtr ptr)
        {
            UnityEngine.RectOffset _o = (UnityEngine.RectOffset)o;
            _o.m_Ptr = ptr;
        }
        public IntPtr GetIntPtr(object o)
        {
            UnityEngine.RectOffset _o = (UnityEngine.RectOffset)o;
            return _o.m_Ptr;
        }
    }
}
