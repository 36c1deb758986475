/*
 * Reuses the AsyncOperation cast and m_Ptr access unchanged.
 */
using UnityEngine;
using WinRTBridge;
using UnityEngine.Networking;

namespace WinRTBridge
{
    class UnityWebRequestAsyncOperationIntPtrMarshaler : AsyncOperationIntPtrMarshaler
    {
        /// <summary>
        /// A single shared, stateless instance that callers can reuse.
        /// </summary>
        static public readonly UnityWebRequestAsyncOperationIntPtrMarshaler Instance =
            new UnityWebRequestAsyncOperationIntPtrMarshaler();
    }
}
