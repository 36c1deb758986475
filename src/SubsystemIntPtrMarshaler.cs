/*
 * Accesses the m_Ptr native handle of an Experimental.IntegratedSubsystem. All of the XR subsystem
 * marshalers inherit these two methods unchanged, so every object they receive must cast to
 * IntegratedSubsystem.
 */
using System;
using UnityEngine;
using WinRTBridge;
using UnityEngine.Experimental;

namespace WinRTBridge
{
    class SubsystemIntPtrMarshaler : IIntPtrMarshaler
    {
        public void SetIntPtr(object o, IntPtr ptr)
        {
            UnityEngine.Experimental.IntegratedSubsystem _o = (UnityEngine.Experimental.IntegratedSubsystem)o;
            _o.m_Ptr = ptr;
        }
        public IntPtr GetIntPtr(object o)
        {
            UnityEngine.Experimental.IntegratedSubsystem _o = (UnityEngine.Experimental.IntegratedSubsystem)o;
            return _o.m_Ptr;
        }
    }
}
