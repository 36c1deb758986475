/*
 * Stores or fetches the m_Ptr native handle of an Event for IIntPtrMarshaler callers, casting the
 * object before touching the field.
 */
using System;
using UnityEngine;
using WinRTBridge;

namespace WinRTBridge
{
    class EventIntPtrMarshaler : IIntPtrMarshaler
    {
        public void SetIntPtr(object o, IntPtr ptr)
        {
            UnityEngine.Event _o = (UnityEngine.Event)o;
            _o.m_Ptr = ptr;
        }
        public IntPtr GetIntPtr(object o)
        {
            UnityEngine.Event _o = (UnityEngine.Event)o;
            return _o.m_Ptr;
        }
    }
}
