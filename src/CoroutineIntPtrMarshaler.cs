/*
 * Reads and writes the m_Ptr native handle of a Coroutine. The argument must cast to Coroutine, or
 * the call throws before any field is touched.
 */
using System;
using UnityEngine;
using WinRTBridge;

namespace WinRTBridge
{
    class CoroutineIntPtrMarshaler : IIntPtrMarshaler
    {
        public void SetIntPtr(object o, IntPtr ptr)
        {
            UnityEngine.Coroutine _o = (UnityEngine.Coroutine)o;
            _o.m_Ptr = ptr;
        }
        public IntPtr GetIntPtr(object o)
        {
            UnityEngine.Coroutine _o = (UnityEngine.Coroutine)o;
            return _o.m_Ptr;
        }
    }
}
