/*
 * Exposes the m_Ptr native handle of UnityEngineInternal.Video.VideoPlaybackMgr through
 * IIntPtrMarshaler. Each method casts its untyped argument, so null fails with
 * NullReferenceException on the field access.
 */
using System;
using UnityEngine;
using WinRTBridge;

namespace WinRTBridge
{
    class VideoPlaybackMgrIntPtrMarshaler : IIntPtrMarshaler
    {
        public void SetIntPtr(object o, IntPtr ptr)
        {
            UnityEngineInternal.Video.VideoPlaybackMgr _o = (UnityEngineInternal.Video.VideoPlaybackMgr)o;
            _o.m_Ptr = ptr;
        }
        public IntPtr GetIntPtr(object o)
        {
            UnityEngineInternal.Video.VideoPlaybackMgr _o = (UnityEngineInternal.Video.VideoPlaybackMgr)o;
            return _o.m_Ptr;
        }
    }
}
