/*
 * Moves a native handle into or out of the m_Ptr field of a networking GlobalConfigInternal. Each
 * method casts the untyped argument, so a wrong type throws InvalidCastException.
 */
using System;
using UnityEngine;
using WinRTBridge;
using UnityEngine.Networking;

namespace WinRTBridge
{
    class GlobalConfigInternalIntPtrMarshaler : IIntPtrMarshaler
    {
        public void SetIntPtr(object o, IntPtr ptr)
        {
            UnityEngine.Networking.GlobalConfigInternal _o = (UnityEngine.Networking.GlobalConfigInternal)o;
            // The pointer is written as given, and a zero value is accepted unchecked.
            _o.m_Ptr = ptr;
        }
        public IntPtr GetIntPtr(object o)
        {
            UnityEngine.Networking.GlobalConfigInternal _o = (UnityEngine.Networking.GlobalConfigInternal)o;
            return _o.m_Ptr;
        }
    }
}
