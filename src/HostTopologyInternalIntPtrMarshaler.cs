/*
 * Bridges the m_Ptr native handle of a networking HostTopologyInternal. Both methods cast the
 * untyped object, so null fails with NullReferenceException on the field access.
 */
using System;
using UnityEngine;
using WinRTBridge;
using UnityEngine.Networking;

namespace WinRTBridge
{
    class HostTopologyInternalIntPtrMarshaler : IIntPtrMarshaler
    {
        public void SetIntPtr(object o, IntPtr ptr)
        {
            UnityEngine.Networking.HostTopologyInternal _o = (UnityEngine.Networking.HostTopologyInternal)o;
            // Overwrites whatever handle was stored before, with no check on the incoming value.
            _o.m_Ptr = ptr;
        }
        public IntPtr GetIntPtr(object o)
        {
            UnityEngine.Networking.HostTopologyInternal _o = (UnityEngine.Networking.HostTopologyInternal)o;
            return _o.m_Ptr;
        }
    }
}
