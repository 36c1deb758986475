/*
 * Reads and writes the m_Ptr native handle of a Profiling.Recorder. Both methods cast the untyped
 * argument, so any other type throws InvalidCastException before the field is touched.
 */
using System;
using UnityEngine;
using WinRTBridge;
using UnityEngine.Profiling;

namespace WinRTBridge
{
    class ProfilingRecorderIntPtrMarshaler : IIntPtrMarshaler
    {
        public void SetIntPtr(object o, IntPtr ptr)
        {
            UnityEngine.Profiling.Recorder _o = (UnityEngine.Profiling.Recorder)o;
            _o.m_Ptr = ptr;
        }
        public IntPtr GetIntPtr(object o)
        {
            UnityEngine.Profiling.Recorder _o = (UnityEngine.Profiling.Recorder)o;
            return _o.m_Ptr;
        }
    }
}
