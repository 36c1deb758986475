/*
 * Bridges a Rendering.CommandBuffer's m_Ptr native handle to IIntPtrMarshaler callers. SetIntPtr
 * replaces the stored pointer and GetIntPtr returns it, each after casting the untyped object.
 */
using System;
using UnityEngine;
using WinRTBridge;
using UnityEngine.Rendering;

namespace WinRTBridge
{
    class RenderingCommandBufferIntPtrMarshaler : IIntPtrMarshaler
    {
        public void SetIntPtr(object o, IntPtr ptr)
        {
            UnityEngine.Rendering.CommandBuffer _o = (UnityEngine.Rendering.CommandBuffer)o;
            _o.m_Ptr = ptr;
        }
        public IntPtr GetIntPtr(object o)
        {
            UnityEngine.Rendering.CommandBuffer _o = (UnityEngine.Rendering.CommandBuffer)o;
            return _o.m_Ptr;
        }
    }
}
