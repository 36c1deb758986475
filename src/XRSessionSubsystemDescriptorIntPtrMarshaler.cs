/*
 * Inherits the IntegratedSubsystemDescriptor handle accessors unchanged and adds nothing.
 */
using UnityEngine;
using WinRTBridge;
using UnityEngine.Experimental;

namespace WinRTBridge
{
    class XRSessionSubsystemDescriptorIntPtrMarshaler : SubsystemDescriptorBaseIntPtrMarshaler
    {
    }
}
