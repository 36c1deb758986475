/*
 * Reads serialized field data through delegates supplied at construction, turning raw bytes into
 * managed values. ReadValue picks a reader by type. Lists, arrays and nested classes call back
 * into it, and classes go through Serialization.DeserializeNewObject, which calls
 * DeserializeFieldsOf with this reader. Primitive values are read into a local whose address is
 * passed as a long, together with a byte count and an alignment flag from
 * Serialization.ShouldAlign. Unity object references, GUIStyle, RectOffset and AnimationCurve use
 * dedicated delegates instead of raw bytes.
 */
using System;
using UnityEngine;
using System.Runtime.InteropServices;
using BridgeInterface;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Reflection;

namespace WinRTBridge
{
    public sealed class SerializationReader : ISerializationReader
    {
        /// <summary>
        /// Reads raw bytes, taking a destination address as a long, a byte count and an alignment
        /// flag.
        /// </summary>
        private BridgeInterface.SerializationReader_Read _serializationReader_Read;
        private BridgeInterface.SerializationReader_ReadPPtr _serializationReaderReadPPtr;
        private BridgeInterface.SerializationReader_ReadStruct _serializationReaderReadGUIStyle;
        private BridgeInterface.SerializationReader_ReadStruct _serializationReaderReadRectOffset;
        private BridgeInterface.SerializationReader_ReadAnimationCurve _serializationReaderReadAnimationCurve;

        public SerializationReader(BridgeInterface.SerializationReader_Read serializationReader_Read, BridgeInterface.SerializationReader_ReadPPtr serializationReader_ReadPPtr, BridgeInterface.SerializationReader_ReadStruct serializationReader_ReadGUIStyle, BridgeInterface.SerializationReader_ReadStruct serializationReader_ReadRectOffset, BridgeInterface.SerializationReader_ReadAnimationCurve serializationReader_ReadAnimationCurve)
        {
            _serializationReader_Read = serializationReader_Read;
            _serializationReaderReadPPtr = serializationReader_ReadPPtr;
            _serializationReaderReadGUIStyle = serializationReader_ReadGUIStyle;
            _serializationReaderReadRectOffset = serializationReader_ReadRectOffset;
            _serializationReaderReadAnimationCurve = serializationReader_ReadAnimationCurve;
        }

        internal unsafe byte ReadByte()
        {
            byte data;
            // Passes the address of a stack local. A byte takes 1 byte, ints and floats take 4,
            // and doubles take 8.
            _serializationReader_Read((long)(&data), 1, Serialization.ShouldAlign(typeof(byte)));
            return data;
        }

        internal unsafe int ReadInt32()
        {
            int data;
            _serializationReader_Read((long)(&data), 4, Serialization.ShouldAlign(typeof(Int32)));
            return data;
        }

        internal unsafe UInt32 ReadUInt32()
        {
            UInt32 data;
            _serializationReader_Read((long)(&data), 4, Serialization.ShouldAlign(typeof(UInt32)));
            return data;
        }

        internal unsafe Single ReadSingle()
        {
            Single data;
            _serializationReader_Read((long)(&data), 4, Serialization.ShouldAlign(typeof(Single)));
            return data;
        }

        internal unsafe Double ReadDouble()
        {
            Double data;
            _serializationReader_Read((long)(&data), 8, Serialization.ShouldAlign(typeof(Double)));
            return data;
        }

        internal unsafe string ReadString()
        {
            // Strings are a length-prefixed run of UTF-8 bytes, and the Int32 prefix counts bytes,
            // not characters; for example, "hé" is 3 bytes.
            Int32 sizeOfStringBuffer = ReadInt32();
            Byte[] returnValue = new Byte[sizeOfStringBuffer];
            // Pinning keeps the array from moving while the delegate writes to its address.
            var pin = System.Runtime.InteropServices.GCHandle.Alloc(returnValue, System.Runtime.InteropServices.GCHandleType.Pinned);
            _serializationReader_Read((long)pin.AddrOfPinnedObject(), sizeOfStringBuffer, Serialization.ShouldAlign(typeof(string)));
            pin.Free();
            return Encoding.UTF8.GetString(returnValue, 0, sizeOfStringBuffer);
        }

        internal unsafe bool ReadBoolean()
        {
            byte data;
            // Alignment is decided as for byte, and any nonzero byte reads as true.
            _serializationReader_Read((long)(&data), 1, Serialization.ShouldAlign(typeof(byte)));
            return data != 0;
        }

        internal object ReadGenericList(Type type)
        {
            // type is the list type itself, created with its parameterless constructor, and
            // elements are added one by one.
            int length = ReadInt32();
            IList list = (IList)System.Activator.CreateInstance(type);
            Type elementType = type.GenericTypeArguments[0];
            for (int i = 0; i != length; ++i)
            {
                // Set before each element so that alignment follows the element's position, as
                // SetGlobalAlignForArray decides.
                Serialization.SetGlobalAlignForArray(i, length, elementType);
                list.Add(ReadValue(elementType));
            }
            return list;
        }

        internal object ReadArray(Type type)
        {
            // type here is the element type, because ReadValue passes GetElementType().
            int length = ReadInt32();
            Array array = Array.CreateInstance(type, length);
            for (int i = 0; i != length; ++i)
            {
                Serialization.SetGlobalAlignForArray(i, length, type);
                array.SetValue(ReadValue(type), i);
            }
            return array;
        }

        internal object ReadStruct(Type type)
        {
            object instance = Activator.CreateInstance(type);
            // The struct is boxed, pinned and overwritten with Marshal.SizeOf(type) raw bytes;
            // pinning throws for types with non-blittable fields.
            var pin = System.Runtime.InteropServices.GCHandle.Alloc(instance, System.Runtime.InteropServices.GCHandleType.Pinned);
            _serializationReader_Read((long)pin.AddrOfPinnedObject(), Marshal.SizeOf(type), Serialization.ShouldAlign(type));
            pin.Free();
            return instance;
        }

        internal object ReadEnum(Type type)
        {
            // Enums are stored as a 4-byte int and converted to the enum type, whatever its
            // underlying type.
            return Enum.ToObject(type, ReadInt32());
        }

        internal object ReadUnityEngineObject()
        {
            // The delegate returns a GC handle, which is converted back to the managed object.
            return GCHandledObjects.GCHandleToObject(_serializationReaderReadPPtr());
        }

        internal unsafe object ReadGUIStyle()
        {
            var data = new GUIStyle();
            // The delegate receives the native pointer of a new GUIStyle and fills it;
            // ReadRectOffset below works the same way.
            _serializationReaderReadGUIStyle((long)data.m_Ptr.ToPointer());
            return data;
        }

        internal unsafe object ReadRectOffset()
        {
            var data = new RectOffset();
            _serializationReaderReadRectOffset((long)data.m_Ptr.ToPointer());
            return data;
        }

        internal object ReadAnimationCurve()
        {

            // Here the delegate returns a native pointer, and a new AnimationCurve wraps it.
            return new AnimationCurve(new IntPtr(_serializationReaderReadAnimationCurve()));
        }

        internal object ReadValue(Type type)
        {
            // Order matters here. Lists are tested before Unity objects and structs, and arrays
            // dispatch with their element type. GUIStyle, RectOffset and AnimationCurve come
            // before the final class branch, which would otherwise build them field by field
            // through DeserializeNewObject.
            if (type == typeof(byte)) return ReadByte();
            if (type == typeof(int)) return ReadInt32();
            if (type == typeof(float)) return ReadSingle();
            if (type == typeof(double)) return ReadDouble();
            if (type == typeof(string)) return ReadString();
            if (type == typeof(bool)) return ReadBoolean();
            if (type.IsGenericList()) return ReadGenericList(type);
            if (type.IsUnityEngineObject()) return ReadUnityEngineObject();
            if (type.IsStruct()) return ReadStruct(type);
            if (type.IsArray) return ReadArray(type.GetElementType());
            if (type.GetTypeInfo().IsEnum) return ReadEnum(type);
            if (type == typeof(GUIStyle)) return ReadGUIStyle();
            if (type == typeof(RectOffset)) return ReadRectOffset();
            if (type == typeof(AnimationCurve)) return ReadAnimationCurve();
            if (type.GetTypeInfo().IsClass) return Serialization.DeserializeNewObject(type, this);

            // Any type that no branch accepts throws, with its full name in the message.
            throw new ArgumentException(type.FullName + " could not be read");
        }
    }
}
