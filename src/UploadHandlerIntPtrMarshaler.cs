/*
 * Bridges a networking UploadHandler's m_Ptr native handle to IIntPtrMarshaler callers, casting
 * the object before reading or assigning the field.
 */
using System;
using UnityEngine;
using WinRTBridge;
using UnityEngine.Networking;

namespace WinRTBridge
{
    class UploadHandlerIntPtrMarshaler : IIntPtrMarshaler
    {
        public void SetIntPtr(object o, IntPtr ptr)
        {
            UnityEngine.Networking.UploadHandler _o = (UnityEngine.Networking.UploadHandler)o;
            _o.m_Ptr = ptr;
        }
        public IntPtr GetIntPtr(object o)
        {
            UnityEngine.Networking.UploadHandler _o = (UnityEngine.Networking.UploadHandler)o;
            return _o.m_Ptr;
        }
        /// <summary>
        /// The marshaler has no fields, so every caller can share this one instance instead of
        /// allocating its own.
        /// </summary>
        static public readonly UploadHandlerIntPtrMarshaler Instance = new UploadHandlerIntPtrMarshaler();
    }
}
