/*
 * Reads and writes the m_Ptr native handle of a networking UnityWebRequest. Each method casts its
 * untyped argument, so a wrong type throws InvalidCastException and null throws
 * NullReferenceException.
 */
using System;
using UnityEngine;
using WinRTBridge;
using UnityEngine.Networking;

namespace WinRTBridge
{
    class UnityWebRequestIntPtrMarshaler : IIntPtrMarshaler
    {
        public void SetIntPtr(object o, IntPtr ptr)
        {
            UnityEngine.Networking.UnityWebRequest _o = (UnityEngine.Networking.UnityWebRequest)o;
            _o.m_Ptr = ptr;
        }
        public IntPtr GetIntPtr(object o)
        {
            UnityEngine.Networking.UnityWebRequest _o = (UnityEngine.Networking.UnityWebRequest)o;
            return _o.m_Ptr;
        }
    }
}
