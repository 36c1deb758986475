/*
 * Implements Unity's ISerializedStateWriter by pushing data into a native stream through delegates
 * given at construction, as the counterpart of SerializationWeaverReader. Primitives are written
 * by passing the address of the parameter or of a local, together with a byte count. Strings and
 * byte arrays get a 4-byte length prefix, and only strings are padded afterwards. UnityEngine
 * objects are written as instance ids, while GUIStyle, RectOffset, AnimationCurve and Gradient are
 * handed over by their native pointer for a dedicated delegate to serialize. Null strings, byte
 * arrays and curves are written in their empty forms, so the reader gets empty values back rather
 * than null.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine.Scripting;
using UnityEngine;
using System.Runtime.InteropServices;

namespace WinRTBridge
{
    #pragma warning disable 0162

    [Preserve]
    internal class SerializationWeaverWriter : UnityEngine.ISerializedStateWriter
    {
        /// <summary>
        /// Like the reader, the writer keeps no stream position of its own, and all stream state
        /// sits behind these delegates.
        /// </summary>
        private Serialization_Align                         _serializationWriter_Align;
        private SerializationWeaverWriter_Write             _serializationWriter_Write;
        private SerializationWeaverWriter_WritePPtr         _serializationWriter_WritePPtr;
        private SerializationWeaverWriter_WriteStruct       _serializationWriter_WriteGUIStyle;
        private SerializationWeaverWriter_WriteStruct       _serializationWriter_WriteRectOffset;
        private SerializationWeaverWriter_WriteStruct       _serializationWriter_WriteAnimationCurve;
        private SerializationWeaverWriter_WriteStruct       _serializationWriter_WriteGradient;
        private SerializationWeaver_TransferPropertyName    _serializationWriter_WritePropertyName;

        public SerializationWeaverWriter(
            Serialization_Align serializationWriter_Align,
            SerializationWeaverWriter_Write serializationWriter_Write,
            SerializationWeaverWriter_WritePPtr serializationWriter_WritePPtr,
            SerializationWeaverWriter_WriteStruct serializationWriter_WriteGUIStyle,
            SerializationWeaverWriter_WriteStruct serializationWriter_WriteRectOffset,
            SerializationWeaverWriter_WriteStruct serializationWriter_WriteAnimationCurve,
            SerializationWeaverWriter_WriteStruct serializationWriter_WriteGradient,
            SerializationWeaver_TransferPropertyName serializationWriter_WritePropertyName
        )
        {
            _serializationWriter_Align = serializationWriter_Align;
            _serializationWriter_Write = serializationWriter_Write;
            _serializationWriter_WritePPtr = serializationWriter_WritePPtr;
            _serializationWriter_WriteGUIStyle = serializationWriter_WriteGUIStyle;
            _serializationWriter_WriteRectOffset = serializationWriter_WriteRectOffset;
            _serializationWriter_WriteAnimationCurve = serializationWriter_WriteAnimationCurve;
            _serializationWriter_WriteGradient = serializationWriter_WriteGradient;
            _serializationWriter_WritePropertyName = serializationWriter_WritePropertyName;
        }

        public unsafe void Align()
        {
            _serializationWriter_Align();
        }

        public unsafe void WriteSByte(sbyte value)
        {
            // The parameter is a local copy on the stack, so its address can be passed without
            // pinning.
            _serializationWriter_Write((long)(&value), 1);
        }

        public unsafe void WriteByte(byte value)
        {
            _serializationWriter_Write((long)(&value), 1);
        }

        public unsafe void WriteChar(char value)
        {
            // Written as two bytes, which matches ReadChar.
            _serializationWriter_Write((long)(&value), 2);
        }

        public unsafe void WriteInt16(short value)
        {
            _serializationWriter_Write((long)(&value), 2);
        }

        public unsafe void WriteUInt16(ushort value)
        {
            _serializationWriter_Write((long)(&value), 2);
        }

        public unsafe void WriteInt32(int value)
        {
            _serializationWriter_Write((long)(&value), 4);
        }

        public unsafe void WriteUInt32(uint value)
        {
            _serializationWriter_Write((long)(&value), 4);
        }

        public unsafe void WriteInt64(long value)
        {
            _serializationWriter_Write((long)(&value), 8);
        }

        public unsafe void WriteUInt64(ulong value)
        {
            _serializationWriter_Write((long)(&value), 8);
        }

        public unsafe void WriteSingle(float value)
        {
            _serializationWriter_Write((long)(&value), 4);
        }

        public unsafe void WriteDouble(double value)
        {
            _serializationWriter_Write((long)(&value), 8);
        }

        public unsafe void WriteBoolean(bool value)
        {
            // The value is turned into exactly 0 or 1 in a single byte, and ReadBoolean reads it
            // back with a nonzero test.
            byte boolVal = (byte)(value ? 1 : 0);
            _serializationWriter_Write((long)(&boolVal), 1);
        }

        public void WriteString(string value)
        {
            if (value == null)
            {
                // A null string is written as length 0 and padded like any string, so it reads
                // back as an empty string, not null.
                WriteInt32(0);
                Align();
            }
            else
            {
                // The layout matches ReadString: byte count, UTF-8 bytes, then padding. Example:
                // "abc" writes 3, then 61 62 63, then whatever padding Align adds.
                byte[] bytes = Encoding.UTF8.GetBytes(value);
                WriteInt32(bytes.Length);
                // The array is pinned only for the length of the native copy.
                GCHandle handle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
                _serializationWriter_Write((long)handle.AddrOfPinnedObject(), bytes.Length);
                handle.Free();
                Align();// Make sure we are aligned after writing a string
            }
        }

        public void WriteUnityEngineObject(object value)
        {
            // Null is sent as instance id 0. A non-null value that is not a UnityEngine.Object
            // makes the cast throw InvalidCastException.
            _serializationWriter_WritePPtr(value != null ? ((UnityEngine.Object)value).GetInstanceID() : 0);
        }

        public void WriteGUIStyle(object value)
        {
            // Expects a non-null GUIStyle, and passes its native pointer rather than its managed
            // fields. RectOffset and Gradient below work the same way.
            _serializationWriter_WriteGUIStyle((long)((GUIStyle)value).m_Ptr);
        }

        public void WriteRectOffset(object value)
        {
            _serializationWriter_WriteRectOffset((long)((RectOffset)value).m_Ptr);
        }

        public void WriteAnimationCurve(object value)
        {
            if (value == null)
            {
                // A null curve is replaced by an empty one so the delegate always receives a real
                // native pointer. The reader then returns an empty curve, not null.
                value = new AnimationCurve();
            }
            _serializationWriter_WriteAnimationCurve((long)((AnimationCurve)value).m_Ptr);
        }

        public void WriteGradient(object value)
        {
            _serializationWriter_WriteGradient((long)((Gradient)value).m_Ptr);
        }

        public unsafe void WriteMatrix4x4(ref Matrix4x4 value)
        {
            // Transposed before writing, and ReadMatrix4x4 transposes it back.
            var mtx = value.transpose;
            _serializationWriter_Write((long)(&mtx), sizeof(Matrix4x4));
        }

        public unsafe void WriteColor32(Color32 value)
        {
            _serializationWriter_Write((long)(&value), sizeof(Color32));
        }

        public unsafe void WritePropertyName(ref PropertyName propertyName)
        {
            // Copied to a local because the address of a ref parameter cannot be taken without
            // fixed, while a local's address can be taken directly.
            var value = propertyName;
            _serializationWriter_WritePropertyName(&value);
        }

        public unsafe void WriteArrayOfByte(byte[] value)
        {
            if (value == null)
            {
                // Null and empty arrays both store length 0 and read back as an empty array. No
                // Align follows in either case.
                WriteInt32(0);
            }
            else
            {
                WriteInt32(value.Length);
                fixed (byte* arr = value)
                {
                    _serializationWriter_Write((long)arr, value.Length);
                }
            }
        }

        public void WriteListOfByte(List<byte> value)
        {
            // Null passes through as null, so it is also written as length 0.
            WriteArrayOfByte(value != null ? value.ToArray() : null);
        }
    }
}
