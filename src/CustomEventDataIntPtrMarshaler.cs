/*
 * Sets or returns the m_Ptr native handle of an Analytics CustomEventData object. A non-matching
 * argument throws InvalidCastException, and null throws NullReferenceException on the field
 * access.
 */
using System;
using UnityEngine;
using WinRTBridge;
using UnityEngine.Analytics;

namespace WinRTBridge
{
    class CustomEventDataIntPtrMarshaler : IIntPtrMarshaler
    {
        public void SetIntPtr(object o, IntPtr ptr)
        {
            UnityEngine.Analytics.CustomEventData _o = (UnityEngine.Analytics.CustomEventData)o;
            _o.m_Ptr = ptr;
        }
        public IntPtr GetIntPtr(object o)
        {
            UnityEngine.Analytics.CustomEventData _o = (UnityEngine.Analytics.CustomEventData)o;
            return _o.m_Ptr;
        }
    }
}
