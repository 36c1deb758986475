/*
 * Inherits the AsyncOperation cast and m_Ptr access unchanged and adds nothing.
 */
using UnityEngine;
using WinRTBridge;

namespace WinRTBridge
{
    class AssetBundleCreateRequestIntPtrMarshaler : AsyncOperationIntPtrMarshaler
    {
    }
}
