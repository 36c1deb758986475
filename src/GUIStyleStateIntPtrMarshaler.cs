/*
 * Gets and sets the m_Ptr native handle of a GUIStyleState. The argument must be a GUIStyleState,
 * or the cast throws before anything is read or written.
 */
using System;
using UnityEngine;
using WinRTBridge;

namespace WinRTBridge
{
    class GUIStyleStateIntPtrMarshaler : IIntPtrMarshaler
    {
        public void SetIntPtr(object o, IntPtr ptr)
        {
            UnityEngine.GUIStyleState _o = (UnityEngine.GUIStyleState)o;
            _o.m_Ptr = ptr;
        }
        public IntPtr GetIntPtr(object o)
        {
            UnityEngine.GUIStyleState _o = (UnityEngine.GUIStyleState)o;
            return _o.m_Ptr;
        }
    }
}
