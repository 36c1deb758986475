/*
 * Delegate signatures for native serialization callbacks, which WinRTBridge builds from raw
 * function pointers with Marshal.GetDelegateForFunctionPointer and hands to the weaver reader,
 * writer and remapper. Pointers and object wrappers cross the boundary as long values. The
 * ReadStruct and WriteStruct shapes each serve GUIStyle, RectOffset, AnimationCurve and Gradient
 * through separate function pointers.
 */
using System.Security;
using BridgeInterface;
using UnityEngine;
using UnityEngine.Serialization;

namespace WinRTBridge
{
    [SuppressUnmanagedCodeSecurity]
    internal delegate long SerializationWeaverRemapper_GetScriptingWrapper(int oldInstanceId);
    [SuppressUnmanagedCodeSecurity]
    internal delegate void Serialization_Align();
    [SuppressUnmanagedCodeSecurity]
    internal delegate void SerializationWeaverReader_Align();
    /// <summary>
    /// ptr is a raw address passed as long, and size is the byte count to fill.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal delegate void SerializationWeaverReader_Read(long ptr, int size);
    [SuppressUnmanagedCodeSecurity]
    internal delegate long SerializationWeaverReader_ReadPPtr();
    [SuppressUnmanagedCodeSecurity]
    internal delegate void SerializationWeaverReader_ReadStruct(long ptr);
    [SuppressUnmanagedCodeSecurity]
    internal unsafe delegate void SerializationWeaver_TransferPropertyName(PropertyName* ptr);
    [SuppressUnmanagedCodeSecurity]
    internal delegate void SerializationWeaverWriter_Write(long ptr, int size);
    /// <summary>
    /// The writer takes an int instance id, while the reader's ReadPPtr returns a long.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal delegate void SerializationWeaverWriter_WritePPtr(int instanceID);
    [SuppressUnmanagedCodeSecurity]
    internal delegate void SerializationWeaverWriter_WriteStruct(long ptr);
}
