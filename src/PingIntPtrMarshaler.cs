/*
 * Gets and sets a Ping's m_Ptr native handle, casting the untyped object before reading or
 * assigning the field.
 */
using System;
using UnityEngine;
using WinRTBridge;

namespace WinRTBridge
{
    class PingIntPtrMarshaler : IIntPtrMarshaler
    {
        public void SetIntPtr(object o, IntPtr ptr)
        {
            UnityEngine.Ping _o = (UnityEngine.Ping)o;
            _o.m_Ptr = ptr;
        }
        public IntPtr GetIntPtr(object o)
        {
            UnityEngine.Ping _o = (UnityEngine.Ping)o;
            return _o.m_Ptr;
        }
    }
}
