/*
 * Stores or returns the m_Ptr native handle of an ObjectGUIState. The object must cast to
 * ObjectGUIState, or the call throws before the field is touched.
 */
using System;
using UnityEngine;
using WinRTBridge;

namespace WinRTBridge
{
    class ObjectGUIStateIntPtrMarshaler : IIntPtrMarshaler
    {
        public void SetIntPtr(object o, IntPtr ptr)
        {
            UnityEngine.ObjectGUIState _o = (UnityEngine.ObjectGUIState)o;
            _o.m_Ptr = ptr;
        }
        public IntPtr GetIntPtr(object o)
        {
            UnityEngine.ObjectGUIState _o = (UnityEngine.ObjectGUIState)o;
            return _o.m_Ptr;
        }
    }
}
