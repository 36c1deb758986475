/*
 * Exposes the m_Ptr native handle of an AI NavMeshPath through IIntPtrMarshaler. Each method casts
 * its argument, so only NavMeshPath objects succeed.
 */
using System;
using UnityEngine;
using WinRTBridge;
using UnityEngine.AI;

namespace WinRTBridge
{
    class NavMeshPathIntPtrMarshaler : IIntPtrMarshaler
    {
        public void SetIntPtr(object o, IntPtr ptr)
        {
            UnityEngine.AI.NavMeshPath _o = (UnityEngine.AI.NavMeshPath)o;
            _o.m_Ptr = ptr;
        }
        public IntPtr GetIntPtr(object o)
        {
            UnityEngine.AI.NavMeshPath _o = (UnityEngine.AI.NavMeshPath)o;
            return _o.m_Ptr;
        }
    }
}
