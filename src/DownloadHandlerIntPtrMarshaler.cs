/*
 * Reads and writes the m_Ptr native handle of a networking DownloadHandler after casting the
 * untyped object.
 */
using System;
using UnityEngine;
using WinRTBridge;
using UnityEngine.Networking;

namespace WinRTBridge
{
    class DownloadHandlerIntPtrMarshaler : IIntPtrMarshaler
    {
        public void SetIntPtr(object o, IntPtr ptr)
        {
            UnityEngine.Networking.DownloadHandler _o = (UnityEngine.Networking.DownloadHandler)o;
            _o.m_Ptr = ptr;
        }
        public IntPtr GetIntPtr(object o)
        {
            UnityEngine.Networking.DownloadHandler _o = (UnityEngine.Networking.DownloadHandler)o;
            return _o.m_Ptr;
        }
        /// <summary>
        /// The marshaler has no fields, so this one shared instance can serve every caller without
        /// allocating a new marshaler.
        /// </summary>
        static public readonly DownloadHandlerIntPtrMarshaler Instance = new DownloadHandlerIntPtrMarshaler();
    }
}
