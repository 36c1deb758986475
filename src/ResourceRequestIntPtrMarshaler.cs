/*
 * Reads and writes a ResourceRequest's m_Ptr native handle. The object is cast to ResourceRequest
 * first, so a non-matching argument throws InvalidCastException.
 */
using System;
using UnityEngine;
using WinRTBridge;

namespace WinRTBridge
{
    class ResourceRequestIntPtrMarshaler : IIntPtrMarshaler
    {
        public void SetIntPtr(object o, IntPtr ptr)
        {
            UnityEngine.ResourceRequest _o = (UnityEngine.ResourceRequest)o;
            _o.m_Ptr = ptr;
        }
        public IntPtr GetIntPtr(object o)
        {
            UnityEngine.ResourceRequest _o = (UnityEngine.ResourceRequest)o;
            return _o.m_Ptr;
        }
    }
}
