/*
 * Gets and sets the m_Ptr native handle of a RemoteConfigSettings object. Each method casts its
 * argument, so null fails with NullReferenceException on the field access.
 */
using System;
using UnityEngine;
using WinRTBridge;

namespace WinRTBridge
{
    class RemoteConfigSettingsIntPtrMarshaler : IIntPtrMarshaler
    {
        public void SetIntPtr(object o, IntPtr ptr)
        {
            UnityEngine.RemoteConfigSettings _o = (UnityEngine.RemoteConfigSettings)o;
            _o.m_Ptr = ptr;
        }
        public IntPtr GetIntPtr(object o)
        {
            UnityEngine.RemoteConfigSettings _o = (UnityEngine.RemoteConfigSettings)o;
            return _o.m_Ptr;
        }
    }
}
