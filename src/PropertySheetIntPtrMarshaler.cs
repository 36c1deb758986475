/*
 * Despite the marshaler's name, both methods cast to MaterialPropertyBlock and then read or write
 * its m_Ptr native handle. Passing any other type throws InvalidCastException.
 */
using System;
using UnityEngine;
using WinRTBridge;

namespace WinRTBridge
{
    class PropertySheetIntPtrMarshaler : IIntPtrMarshaler
    {
        public void SetIntPtr(object o, IntPtr ptr)
        {
            UnityEngine.MaterialPropertyBlock _o = (UnityEngine.MaterialPropertyBlock)o;
            _o.m_Ptr = ptr;
        }
        public IntPtr GetIntPtr(object o)
        {
            UnityEngine.MaterialPropertyBlock _o = (UnityEngine.MaterialPropertyBlock)o;
            return _o.m_Ptr;
        }
    }
}
