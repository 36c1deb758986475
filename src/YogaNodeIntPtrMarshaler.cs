/*
 * Reads and writes a Yoga.YogaNode's native handle, which lives in _ygNode rather than m_Ptr. Both
 * methods cast the untyped argument first, so any other type throws InvalidCastException.
 */
using System;
using UnityEngine;
using WinRTBridge;
using UnityEngine.Yoga;

namespace WinRTBridge
{
    class YogaNodeIntPtrMarshaler : IIntPtrMarshaler
    {
        public void SetIntPtr(object o, IntPtr ptr)
        {
            UnityEngine.Yoga.YogaNode _o = (UnityEngine.Yoga.YogaNode)o;
            _o._ygNode = ptr;
        }
        public IntPtr GetIntPtr(object o)
        {
            UnityEngine.Yoga.YogaNode _o = (UnityEngine.Yoga.YogaNode)o;
            return _o._ygNode;
        }
    }
}
