/*
 * Implements Unity's ISerializedStateReader by pulling bytes from a native stream through
 * delegates supplied at construction. Each primitive read passes the address of a local and a byte
 * count to the read delegate, which fills that local. Strings and byte arrays have a length prefix
 * and are read into pinned or fixed managed arrays. GUIStyle, RectOffset, AnimationCurve and
 * Gradient are created as fresh managed objects, and each one's native pointer is handed to its
 * own delegate to fill. The layout mirrors SerializationWeaverWriter: strings are aligned after
 * their bytes, byte arrays are not, and matrices are transposed on both sides.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine.Scripting;
using UnityEngine;
using System.Runtime.InteropServices;

namespace WinRTBridge
{
    [Preserve]
    internal partial class SerializationWeaverReader : UnityEngine.ISerializedStateReader
    {
        /// <summary>
        /// The reader keeps no stream position of its own, so all position and alignment handling
        /// happens behind these delegates.
        /// </summary>
        private SerializationWeaverReader_Align     _serializationReader_Align;
        private SerializationWeaverReader_Read      _serializationReader_Read;
        private SerializationWeaverReader_ReadPPtr  _serializationReaderReadPPtr;
        private SerializationWeaverReader_ReadStruct _serializationReaderReadGUIStyle;
        private SerializationWeaverReader_ReadStruct _serializationReaderReadRectOffset;
        private SerializationWeaverReader_ReadStruct _serializationReaderReadAnimationCurve;
        private SerializationWeaverReader_ReadStruct _serializationReaderReadGradient;
        private SerializationWeaver_TransferPropertyName _serializationReaderReadPropertyName;

        public SerializationWeaverReader(
            SerializationWeaverReader_Align serializationReader_Align,
            SerializationWeaverReader_Read serializationReader_Read,
            SerializationWeaverReader_ReadPPtr serializationReader_ReadPPtr,
            SerializationWeaverReader_ReadStruct serializationReader_ReadGUIStyle,
            SerializationWeaverReader_ReadStruct serializationReader_ReadRectOffset,
            SerializationWeaverReader_ReadStruct serializationReader_ReadAnimationCurve,
            SerializationWeaverReader_ReadStruct serializationReader_ReadGradient,
            SerializationWeaver_TransferPropertyName serializationReader_ReadPropertyName
        )
        {
            _serializationReader_Align = serializationReader_Align;
            _serializationReader_Read = serializationReader_Read;
            _serializationReaderReadPPtr = serializationReader_ReadPPtr;
            _serializationReaderReadGUIStyle = serializationReader_ReadGUIStyle;
            _serializationReaderReadRectOffset = serializationReader_ReadRectOffset;
            _serializationReaderReadAnimationCurve = serializationReader_ReadAnimationCurve;
            _serializationReaderReadGradient = serializationReader_ReadGradient;
            _serializationReaderReadPropertyName = serializationReader_ReadPropertyName;
        }

        public unsafe void Align()
        {
            _serializationReader_Align();
        }

        public unsafe sbyte ReadSByte()
        {
            sbyte value;
            // The address of the stack local is passed as a long, and the native side writes one
            // byte into it.
            _serializationReader_Read((long)(&value), 1);
            return value;
        }

        public unsafe byte ReadByte()
        {
            byte value;
            _serializationReader_Read((long)(&value), 1);
            return value;
        }

        public unsafe char ReadChar()
        {
            char value;
            // A char is read as two bytes, one UTF-16 code unit.
            _serializationReader_Read((long)(&value), 2);
            return value;
        }

        public unsafe short ReadInt16()
        {
            short value;
            _serializationReader_Read((long)(&value), 2);
            return value;
        }

        public unsafe ushort ReadUInt16()
        {
            ushort value;
            _serializationReader_Read((long)(&value), 2);
            return value;
        }

        public unsafe int ReadInt32()
        {
            int value;
            _serializationReader_Read((long)(&value), 4);
            return value;
        }

        public unsafe uint ReadUInt32()
        {
            uint value;
            _serializationReader_Read((long)(&value), 4);
            return value;
        }

        public unsafe long ReadInt64()
        {
            long value;
            _serializationReader_Read((long)(&value), 8);
            return value;
        }

        public unsafe ulong ReadUInt64()
        {
            ulong value;
            _serializationReader_Read((long)(&value), 8);
            return value;
        }

        public unsafe float ReadSingle()
        {
            float value;
            _serializationReader_Read((long)(&value), 4);
            return value;
        }

        public unsafe double ReadDouble()
        {
            double value;
            _serializationReader_Read((long)(&value), 8);
            return value;
        }

        public unsafe bool ReadBoolean()
        {
            byte value;
            _serializationReader_Read((long)(&value), 1);
            // Any nonzero byte reads as true, not only 1.
            return value != 0;
        }

        public string ReadString()
        {
            // The layout is a 4-byte byte count, then the UTF-8 bytes, then padding. Example: "hé"
            // is stored as count 3 and the bytes 68 C3 A9. A count of 0 yields "", and a negative
            // count makes the array allocation throw OverflowException.
            int count = ReadInt32();
            byte[] bytes = new byte[count];
            // Pinning stops the GC from moving the array while native code writes into it. The
            // handle is freed before Align, so the pin lasts only for the copy.
            GCHandle handle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
            _serializationReader_Read((long)handle.AddrOfPinnedObject(), count);
            handle.Free();
            // This matches the Align in SerializationWeaverWriter.WriteString, which pads after
            // the string bytes.
            Align();
            return UTF8Encoding.UTF8.GetString(bytes, 0, count);
        }

        public object ReadUnityEngineObject()
        {
            // The PPtr delegate yields a GC handle, not an instance id, and GCHandleToObject turns
            // it into the managed object.
            return GCHandledObjects.GCHandleToObject(_serializationReaderReadPPtr());
        }

        public object ReadGUIStyle()
        {
            // The managed object is created first so the native delegate has an m_Ptr to fill.
            // RectOffset, AnimationCurve and Gradient below follow the same pattern.
            var gui = new GUIStyle();
            _serializationReaderReadGUIStyle((long)gui.m_Ptr);
            return gui;
        }

        public object ReadRectOffset()
        {
            var rect = new RectOffset();
            _serializationReaderReadRectOffset((long)rect.m_Ptr);
            return rect;
        }

        public object ReadAnimationCurve()
        {
            var curve = new AnimationCurve();
            _serializationReaderReadAnimationCurve((long)curve.m_Ptr);
            return curve;
        }

        public object ReadGradient()
        {
            var gradient = new Gradient();
            _serializationReaderReadGradient((long)gradient.m_Ptr);
            return gradient;
        }

        public unsafe Matrix4x4 ReadMatrix4x4()
        {
            var mtx = Matrix4x4.zero;
            _serializationReader_Read((long)(&mtx), sizeof(Matrix4x4));
            // SerializationWeaverWriter transposes before writing and this transposes back, so a
            // round trip returns the original matrix.
            return mtx.transpose;
        }

        public unsafe Color32 ReadColor32()
        {
            Color32 color;
            // Reads sizeof(Color32) bytes, the four 8-bit channels, directly into the struct.
            _serializationReader_Read((long)(&color), sizeof(Color32));
            return color;
        }

        public unsafe PropertyName ReadPropertyName()
        {
            PropertyName propertyName;
            // Property names use their own delegate, which takes a pointer to the struct instead
            // of a byte count.
            _serializationReaderReadPropertyName(&propertyName);
            return propertyName;
        }

        /// <summary>
        /// Mirror of SerializationWeaverWriter.WriteArrayOfByte: a 4-byte length, then that many
        /// bytes, with no alignment.
        /// </summary>
        public unsafe byte[] ReadArrayOfByte()
        {
            // No Align follows, which matches the writer. A length of 0 gives an empty array,
            // never null, and the writer stores a null array as 0 as well.
            byte[] value = new byte[ReadInt32()];
            // fixed pins the array for the length of the native copy.
            fixed (byte* arr = value)
            {
                _serializationReader_Read((long)arr, value.Length);
            }
            return value;
        }

        public List<byte> ReadListOfByte()
        {
            // The list is built from the array's contents and is separate from it.
            return new List<byte>(ReadArrayOfByte());
        }
    }
}
