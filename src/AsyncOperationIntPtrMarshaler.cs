/*
 * Exposes an AsyncOperation's m_Ptr native handle through IIntPtrMarshaler. Several empty
 * subclasses reuse both methods unchanged, so their objects must also cast to AsyncOperation.
 */
using System;
using UnityEngine;
using WinRTBridge;

namespace WinRTBridge
{
    class AsyncOperationIntPtrMarshaler : IIntPtrMarshaler
    {
        public void SetIntPtr(object o, IntPtr ptr)
        {
            UnityEngine.AsyncOperation _o = (UnityEngine.AsyncOperation)o;
            _o.m_Ptr = ptr;
        }
        public IntPtr GetIntPtr(object o)
        {
            UnityEngine.AsyncOperation _o = (UnityEngine.AsyncOperation)o;
            return _o.m_Ptr;
        }
    }
}
