/*
 * Inherits the Sampler cast and m_Ptr access unchanged and adds nothing.
 */
using UnityEngine;
using WinRTBridge;
using UnityEngine.Profiling;

namespace WinRTBridge
{
    class ProfilingCustomSamplerIntPtrMarshaler : ProfilingSamplerIntPtrMarshaler
    {
    }
}
