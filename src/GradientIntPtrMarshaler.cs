/*
 * Reads and writes a Gradient's m_Ptr native handle for IIntPtrMarshaler callers, casting the
 * object before accessing the field.
 */
using System;
using UnityEngine;
using WinRTBridge;

namespace WinRTBridge
{
    class GradientIntPtrMarshaler : IIntPtrMarshaler
    {
        public void SetIntPtr(object o, IntPtr ptr)
        {
            UnityEngine.Gradient _o = (UnityEngine.Gradient)o;
            _o.m_Ptr = ptr;
        }
        public IntPtr GetIntPtr(object o)
        {
            UnityEngine.Gradient _o = (UnityEngine.Gradient)o;
            return _o.m_Ptr;
        }
    }
}
