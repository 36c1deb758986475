/*
 * Moves a native handle into and out of ConnectionSimulatorConfigInternal.m_Ptr for
 * IIntPtrMarshaler callers. Each method casts the untyped argument first.
 */
using System;
using UnityEngine;
using WinRTBridge;
using UnityEngine.Networking;

namespace WinRTBridge
{
    class ConnectionSimulatorConfigInternalIntPtrMarshaler : IIntPtrMarshaler
    {
        public void SetIntPtr(object o, IntPtr ptr)
        {
            // A null object passes this cast but then fails on the field access with
            // NullReferenceException.
            UnityEngine.Networking.ConnectionSimulatorConfigInternal _o = (UnityEngine.Networking.ConnectionSimulatorConfigInternal)
                o;
            _o.m_Ptr = ptr;
        }
        public IntPtr GetIntPtr(object o)
        {
            UnityEngine.Networking.ConnectionSimulatorConfigInternal _o = (UnityEngine.Networking.ConnectionSimulatorConfigInternal)
                o;
            return _o.m_Ptr;
        }
    }
}
