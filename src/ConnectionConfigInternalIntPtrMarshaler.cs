/*
 * Copies a native handle into or out of the m_Ptr field of a networking ConnectionConfigInternal.
 * Both methods first cast the object, so any other type throws InvalidCastException.
 */
using System;
using UnityEngine;
using WinRTBridge;
using UnityEngine.Networking;

namespace WinRTBridge
{
    class ConnectionConfigInternalIntPtrMarshaler : IIntPtrMarshaler
    {
        public void SetIntPtr(object o, IntPtr ptr)
        {
            // The handle is stored as given, with no check for a zero pointer.
            UnityEngine.Networking.ConnectionConfigInternal _o = (UnityEngine.Networking.ConnectionConfigInternal)o;
            _o.m_Ptr = ptr;
        }
        public IntPtr GetIntPtr(object o)
        {
            UnityEngine.Networking.ConnectionConfigInternal _o = (UnityEngine.Networking.ConnectionConfigInternal)o;
            return _o.m_Ptr;
        }
    }
}
