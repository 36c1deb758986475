/*
 * Both methods cast to Experimental.IntegratedSubsystemDescriptor and then read or write its m_Ptr
 * native handle. Every XR descriptor marshaler derives from this class unchanged, so their objects
 * must cast to that type too.
 */
using System;
using UnityEngine;
using WinRTBridge;
using UnityEngine.Experimental;

namespace WinRTBridge
{
    class SubsystemDescriptorBaseIntPtrMarshaler : IIntPtrMarshaler
    {
        public void SetIntPtr(object o, IntPtr ptr)
        {
            UnityEngine.Experimental.IntegratedSubsystemDescriptor _o = (UnityEngine.Experimental.IntegratedSubsystemDescriptor)o;
            // Writes the handle as given, replacing any earlier value.
            _o.m_Ptr = ptr;
        }
        public IntPtr GetIntPtr(object o)
        {
            UnityEngine.Experimental.IntegratedSubsystemDescriptor _o = (UnityEngine.Experimental.IntegratedSubsystemDescriptor)o;
            return _o.m_Ptr;
        }
    }
}
