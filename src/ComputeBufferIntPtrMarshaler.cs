/*
 * Bridges a ComputeBuffer's m_Ptr native handle to IIntPtrMarshaler callers. SetIntPtr overwrites
 * the stored handle and GetIntPtr returns it, each after casting the untyped object.
 */
using System;
using UnityEngine;
using WinRTBridge;

namespace WinRTBridge
{
    class ComputeBufferIntPtrMarshaler : IIntPtrMarshaler
    {
        public void SetIntPtr(object o, IntPtr ptr)
        {
            UnityEngine.ComputeBuffer _o = (UnityEngine.ComputeBuffer)o;
            _o.m_Ptr = ptr;
        }
        public IntPtr GetIntPtr(object o)
        {
            UnityEngine.ComputeBuffer _o = (UnityEngine.ComputeBuffer)o;
            return _o.m_Ptr;
        }
    }
}
