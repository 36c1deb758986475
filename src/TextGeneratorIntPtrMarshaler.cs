/*
 * Gets and sets the m_Ptr native handle of a TextGenerator. The argument must cast to
 * TextGenerator, or the call throws before the field is touched.
 */
using System;
using UnityEngine;
using WinRTBridge;

namespace WinRTBridge
{
    class TextGeneratorIntPtrMarshaler : IIntPtrMarshaler
    {
        public void SetIntPtr(object o, IntPtr ptr)
        {
            UnityEngine.TextGenerator _o = (UnityEngine.TextGenerator)o;
            _o.m_Ptr = ptr;
        }
        public IntPtr GetIntPtr(object o)
        {
            UnityEngine.TextGenerator _o = (UnityEngine.TextGenerator)o;
            return _o.m_Ptr;
        }
    }
}
