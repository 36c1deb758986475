/*
 * Stores or returns the m_Ptr native handle of a TouchScreenKeyboard. Both methods cast the
 * untyped object, so a wrong type throws InvalidCastException.
 */
using System;
using UnityEngine;
using WinRTBridge;

namespace WinRTBridge
{
    class TouchScreenKeyboardIntPtrMarshaler : IIntPtrMarshaler
    {
        public void SetIntPtr(object o, IntPtr ptr)
        {
            UnityEngine.TouchScreenKeyboard _o = (UnityEngine.TouchScreenKeyboard)o;
            _o.m_Ptr = ptr;
        }
        public IntPtr GetIntPtr(object o)
        {
            UnityEngine.TouchScreenKeyboard _o = (UnityEngine.TouchScreenKeyboard)o;
            return _o.m_Ptr;
        }
    }
}
