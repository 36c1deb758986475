/*
 * Reads and writes the m_Ptr native handle of a VideoPlayback from UnityEngineInternal.Video. Both
 * methods cast the argument, so any other type throws InvalidCastException.
 */
using System;
using UnityEngine;
using WinRTBridge;

namespace WinRTBridge
{
    class VideoPlaybackIntPtrMarshaler : IIntPtrMarshaler
    {
        public void SetIntPtr(object o, IntPtr ptr)
        {
            UnityEngineInternal.Video.VideoPlayback _o = (UnityEngineInternal.Video.VideoPlayback)o;
            _o.m_Ptr = ptr;
        }
        public IntPtr GetIntPtr(object o)
        {
            UnityEngineInternal.Video.VideoPlayback _o = (UnityEngineInternal.Video.VideoPlayback)o;
            return _o.m_Ptr;
        }
    }
}
