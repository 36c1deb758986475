/*
 * Delegate signatures for the named serialization transfer, plus a table that collects them.
 * WinRTBridge.SetupNamedSerializationReader and SetupNamedSerializationWriter each copy this table
 * from native memory with Marshal.PtrToStructure, and the marshaller turns each function-pointer
 * slot into a delegate. Each transfer gets a pointer to the value, so one signature serves both
 * reading and writing, together with the field name as a raw nint.
 */
using System;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Security;
using BridgeInterface;
using UnityEngine;
using UnityEngine.Serialization;

namespace WinRTBridge
{
    /// <summary>
    /// A bool travels as a single byte behind a byte pointer.
    /// </summary>
    internal unsafe delegate void SerializationNamedTransfer_Boolean(byte* data, nint fieldName);
    internal unsafe delegate void SerializationNamedTransfer_Byte(byte* data, nint fieldName);
    internal unsafe delegate void SerializationNamedTransfer_Char(char* data, nint fieldName);
    internal unsafe delegate void SerializationNamedTransfer_Color32(Color32* data, nint fieldName);
    /// <summary>
    /// Group markers bracket related transfers. BeginMetaGroup has a matching EndMetaGroup; no end
    /// delegate for sequence groups is declared here.
    /// </summary>
    internal unsafe delegate void SerializationNamedTransfer_BeginMetaGroup(nint name);
    /// <summary>
    /// The length is passed by pointer, so the callee can read it or set it.
    /// </summary>
    internal unsafe delegate void SerializationNamedTransfer_BeginSequenceGroup(nint name, int* sequenceLength);
    internal unsafe delegate void SerializationNamedTransfer_Int16(Int16* data, nint fieldName);
    internal unsafe delegate void SerializationNamedTransfer_UInt16(UInt16* data, nint fieldName);
    internal unsafe delegate void SerializationNamedTransfer_Int32(Int32* data, nint fieldName);
    internal unsafe delegate void SerializationNamedTransfer_UInt32(UInt32* data, nint fieldName);
    internal unsafe delegate void SerializationNamedTransfer_Int64(Int64* data, nint fieldName);
    internal unsafe delegate void SerializationNamedTransfer_UInt64(UInt64* data, nint fieldName);
    internal unsafe delegate void SerializationNamedTransfer_Single(Single* data, nint fieldName);
    internal unsafe delegate void SerializationNamedTransfer_Double(Double* data, nint fieldName);
    internal unsafe delegate void SerializationNamedTransfer_Ptr(IntPtr data, nint fieldName);
    internal unsafe delegate void SerializationNamedTransfer_SByte(sbyte* data, nint fieldName);
    /// <summary>
    /// A pointer to a char pointer lets the callee replace which string buffer the caller sees.
    /// </summary>
    internal unsafe delegate void SerializationNamedTransfer_String(char** data, nint fieldName);
    /// <summary>
    /// The buffer and its length are both passed by pointer, so either side can supply them.
    /// </summary>
    internal unsafe delegate void SerializationNamedTransfer_ByteArray(byte** data, int* arrayLength, nint fieldName);
    /// <summary>
    /// UnityEngine.Object references travel as a 64-bit value, while PPtr below uses a 32-bit
    /// value.
    /// </summary>
    internal unsafe delegate void SerializationNamedTransfer_Object(Int64* data, nint fieldName);
    internal unsafe delegate void SerializationNamedTransfer_PPtr(Int32* data, nint fieldName);
    internal unsafe delegate void SerializationNamedTransfer_Matrix4x4(Matrix4x4* data, nint fieldName);
    internal unsafe delegate void SerializationNamedTransfer_PropertyName(PropertyName* data, nint fieldName);
    internal delegate void SerializationNamedTransfer_EndMetaGroup();

    /// <summary>
    /// This is the only delegate here that takes an untyped pointer.
    /// </summary>
    internal unsafe delegate void SerializationNamedTransfer_FreeTemporaryMemory(void* data);

    /// <summary>
    /// PtrToStructure fills this struct by field order, so the order, count and types of fields
    /// must match the native table exactly. Inserting, removing or reordering a field shifts every
    /// later slot onto the wrong function.
    /// </summary>
    internal struct NamedSerializationTransferFunctions
    {
        /// <summary>
        /// This slot reuses the unnamed Serialization_Align delegate, which
        /// SetupSerializationWriter also uses.
        /// </summary>
        public Serialization_Align alignTransfer;
        public SerializationNamedTransfer_SByte sbyteTransfer;
        public SerializationNamedTransfer_Byte byteTransfer;
        public SerializationNamedTransfer_Char charTransfer;
        public SerializationNamedTransfer_Int16 int16Transfer;
        public SerializationNamedTransfer_UInt16 uint16Transfer;
        public SerializationNamedTransfer_Int32 int32Transfer;
        public SerializationNamedTransfer_UInt32 uint32Transfer;
        public SerializationNamedTransfer_Int64 int64Transfer;
        public SerializationNamedTransfer_UInt64 uint64Transfer;
        public SerializationNamedTransfer_Single singleTransfer;
        public SerializationNamedTransfer_Double doubleTransfer;
        public SerializationNamedTransfer_Boolean booleanTransfer;
        public SerializationNamedTransfer_String stringTransfer;
        public SerializationNamedTransfer_ByteArray byteArrayTransfer;
        public SerializationNamedTransfer_Object unityEngineObjectTransfer;
        public SerializationNamedTransfer_PPtr pptrTransfer;
        /// <summary>
        /// Four struct kinds share the IntPtr-based delegate and differ only by their slot.
        /// </summary>
        public SerializationNamedTransfer_Ptr animationCurveTransfer;
        public SerializationNamedTransfer_Ptr gradientTransfer;
        public SerializationNamedTransfer_Ptr guiStyleTransfer;
        public SerializationNamedTransfer_Ptr rectOffsetTransfer;
        public SerializationNamedTransfer_Matrix4x4 matrix4x4Transfer;
        public SerializationNamedTransfer_Color32 color32Transfer;
        public SerializationNamedTransfer_PropertyName propertyNameTransfer;
        public SerializationNamedTransfer_BeginMetaGroup beginMetaGroup;
        public SerializationNamedTransfer_EndMetaGroup endMetaGroup;
        public SerializationNamedTransfer_BeginSequenceGroup beginSequenceGroup;
        public SerializationNamedTransfer_FreeTemporaryMemory freeTemporaryMemory;
    }
}
