/*
 * Exposes a Profiling.Sampler's m_Ptr native handle. The custom-sampler marshaler inherits both
 * methods, so objects handed to it must also cast to Sampler.
 */
using System;
using UnityEngine;
using WinRTBridge;
using UnityEngine.Profiling;

namespace WinRTBridge
{
    class ProfilingSamplerIntPtrMarshaler : IIntPtrMarshaler
    {
        public void SetIntPtr(object o, IntPtr ptr)
        {
            UnityEngine.Profiling.Sampler _o = (UnityEngine.Profiling.Sampler)o;
            _o.m_Ptr = ptr;
        }
        public IntPtr GetIntPtr(object o)
        {
            UnityEngine.Profiling.Sampler _o = (UnityEngine.Profiling.Sampler)o;
            return _o.m_Ptr;
        }
    }
}
