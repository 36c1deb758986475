/*
 * Declares a pair of methods that store a native pointer on an object and read it back.
 */
using System;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Security;
using BridgeInterface;
using UnityEngine;

namespace WinRTBridge
{
    internal interface IIntPtrMarshaler
    {
        void SetIntPtr(object o, nint ptr);
        nint GetIntPtr(object o);
    }
}
