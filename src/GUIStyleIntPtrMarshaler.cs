/*
 * Bridges a GUIStyle's m_Ptr native handle. SetIntPtr replaces the stored handle and GetIntPtr
 * returns it, each after casting the untyped object.
 */
using System;
using UnityEngine;
using WinRTBridge;

namespace WinRTBridge
{
    class GUIStyleIntPtrMarshaler : IIntPtrMarshaler
    {
        public void SetIntPtr(object o, IntPtr ptr)
        {
            UnityEngine.GUIStyle _o = (UnityEngine.GUIStyle)o;
            _o.m_Ptr = ptr;
        }
        public IntPtr GetIntPtr(object o)
        {
            UnityEngine.GUIStyle _o = (UnityEngine.GUIStyle)o;
            return _o.m_Ptr;
        }
    }
}
