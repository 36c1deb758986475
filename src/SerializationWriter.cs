/*
 * Writes managed values into a native stream through BridgeInterface delegates, choosing the
 * encoding from the declared type. WriteValue is the entry point and dispatches on the type.
 * Primitives go to their own writers, strings, arrays and List<T> get a length prefix, UnityEngine
 * objects become instance ids, structs are copied as raw bytes, and enums become int32. GUIStyle,
 * RectOffset and AnimationCurve are passed as native pointers, and other classes go to
 * Serialization.SerializeFieldsOf. Arrays and lists call WriteValue for each element, and each raw
 * write passes an alignment flag from Serialization.ShouldAlign instead of making separate Align
 * calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using UnityEngine;
using UnityEngine.Scripting;

namespace WinRTBridge
{
    [Preserve]
    public sealed partial class SerializationWriter : BridgeInterface.ISerializationWriter
    {
        private BridgeInterface.SerializationWriter_Write _serializationWriter_Write;
        private BridgeInterface.SerializationWriter_WritePPtr _serializationWriter_WritePPtr;
        private BridgeInterface.SerializationWriter_WriteStruct _serializationWriter_WriteGUIStyle;
        private BridgeInterface.SerializationWriter_WriteStruct _serializationWriter_WriteRectOffset;
        private BridgeInterface.SerializationWriter_WriteAnimationCurve _serializationWriter_WriteAnimationCurve;

        public SerializationWriter(
            BridgeInterface.SerializationWriter_Write serializationWriter_Write,
            BridgeInterface.SerializationWriter_WritePPtr serializationWriter_WritePPtr,
            BridgeInterface.SerializationWriter_WriteStruct serializationWriter_WriteGUIStyle,
            BridgeInterface.SerializationWriter_WriteStruct serializationWriter_WriteRectOffset,
            BridgeInterface.SerializationWriter_WriteAnimationCurve serializationWriter_WriteAnimationCurve
        )
        {
            _serializationWriter_Write = serializationWriter_Write;
            _serializationWriter_WritePPtr = serializationWriter_WritePPtr;
            _serializationWriter_WriteGUIStyle = serializationWriter_WriteGUIStyle;
            _serializationWriter_WriteRectOffset = serializationWriter_WriteRectOffset;
            _serializationWriter_WriteAnimationCurve = serializationWriter_WriteAnimationCurve;
        }

        internal unsafe void WriteByte(byte value)
        {
            // The third argument is Serialization.ShouldAlign for the written type, passed through
            // to the native write.
            _serializationWriter_Write((long)(&value), sizeof(byte), Serialization.ShouldAlign(typeof(byte)));
        }

        internal unsafe void WriteInt32(int value)
        {
            _serializationWriter_Write((long)(&value), sizeof(int), Serialization.ShouldAlign(typeof(int)));
        }

        internal unsafe void WriteUInt32(uint value)
        {
            _serializationWriter_Write((long)(&value), sizeof(uint), Serialization.ShouldAlign(typeof(uint)));
        }

        internal unsafe void WriteSingle(float value)
        {
            _serializationWriter_Write((long)(&value), sizeof(Single), Serialization.ShouldAlign(typeof(Single)));
        }

        internal unsafe void WriteDouble(double value)
        {
            _serializationWriter_Write((long)(&value), sizeof(double), Serialization.ShouldAlign(typeof(double)));
        }

        internal void WriteString(string value)
        {
            if (value == null)
            {
                // Null writes only the 0 length, the same bytes as an empty string.
                WriteInt32(0);
            }
            else
            {
                byte[] bytes = Encoding.UTF8.GetBytes(value);
                WriteInt32(bytes.Length);
                GCHandle handle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
                // The string bytes carry the string type's alignment flag, while the length prefix
                // carried the int flag.
                _serializationWriter_Write((long)handle.AddrOfPinnedObject(), bytes.Length, Serialization.ShouldAlign(typeof(string)));
                handle.Free();
            }
        }

        internal unsafe void WriteBoolean(bool value)
        {
            byte boolVal = (byte)(value ? 1 : 0);
            // Stored as one byte, 0 or 1, with byte alignment.
            _serializationWriter_Write((long)(&boolVal), sizeof(byte), Serialization.ShouldAlign(typeof(byte)));
        }

        internal void WriteGenericList(Type type, object value)
        {
            if (value == null)
            {
                // Null and empty lists both write a count of 0 and no elements.
                WriteInt32(0);
            }
            else
            {
                IList list = (IList)value;
                WriteInt32(list.Count);

                // Elements are written by the declared type argument, not by their run-time types.
                // Example: List<int> {5, 7} writes 2, then 5 and 7 through WriteValue(typeof(int),
                // ...).
                var typeOfValue = type.GenericTypeArguments[0];
                for (int i = 0; i != list.Count; i++)
                {
                    // Sets the shared alignment state in Serialization for element i of the count
                    // before each element is written, so it is refreshed per element rather than
                    // once per list.
                    Serialization.SetGlobalAlignForArray(i, list.Count, typeOfValue);
                    WriteValue(typeOfValue, list[i]);
                }
            }
        }

        internal void WriteArray(Type type, object value)
        {
            if (value == null)
            {
                WriteInt32(0);
            }
            else
            {
                Array array = (Array)value;
                WriteInt32(array.Length);

                var typeOfArray = type.GetElementType();
                for (int i = 0; i != array.Length; i++)
                {
                    Serialization.SetGlobalAlignForArray(i, array.Length, typeOfArray);
                    // GetValue is called with a single index, so this expects a one-dimensional
                    // array.
                    var valueOfArray = array.GetValue(i);
                    WriteValue(typeOfArray, valueOfArray);
                }
            }
        }

        internal void WriteUnityEngineObject(object value)
        {
            // Null becomes instance id 0.
            _serializationWriter_WritePPtr(value != null ? ((UnityEngine.Object)value).GetInstanceID() : 0);
        }

        internal void WriteEnum(object value)
        {
            // Unboxing to Int32 succeeds only for enums whose underlying type is int. Any other
            // underlying type throws InvalidCastException.
            WriteInt32((Int32)value);
        }

        internal void WriteGUIStyle(GUIStyle value)
        {
            _serializationWriter_WriteGUIStyle((long)value.m_Ptr);
        }

        internal void WriteRectOffset(RectOffset value)
        {
            _serializationWriter_WriteRectOffset((long)value.m_Ptr);
        }

        internal void WriteAnimationCurve(AnimationCurve value)
        {
            _serializationWriter_WriteAnimationCurve((long)value.m_Ptr);
        }

        internal void WriteStruct(Type type, object value)
        {
            // Mirror of SerializationReader.ReadStruct: the boxed struct is pinned so native code
            // reads straight from it.
            var pin = GCHandle.Alloc(value, GCHandleType.Pinned);
            // Writes Marshal.SizeOf(type) bytes straight from the boxed copy. Pinning throws
            // ArgumentException if the struct is not blittable.
            _serializationWriter_Write((long)pin.AddrOfPinnedObject(), Marshal.SizeOf(type), Serialization.ShouldAlign(type));
            pin.Free();
        }

        internal bool WriteValue(Type type, object value)
        {
            // The order of checks matters. List<T> and arrays are classes, so they must come
            // before the general class branch. UnityEngine objects also come first, and so do
            // GUIStyle, RectOffset and AnimationCurve, so these types reach their own writers
            // instead of being walked field by field.
            if (type == typeof(Byte))
            {
                WriteByte((Byte)value);
            }
            else if (type == typeof(Int32))
            {
                WriteInt32((Int32)value);
            }
            else if (type == typeof(Single))
            {
                WriteSingle((Single)value);
            }
            else if (type == typeof(Double))
            {
                WriteDouble((Double)value);
            }
            else if (type == typeof(String))
            {
                WriteString((String)value);
            }
            else if (type == typeof(Boolean))
            {
                WriteBoolean((Boolean)value);
            }
            else if (type.IsGenericList())
            {
                WriteGenericList(type, value);
            }
            else if (type.IsArray)
            {
                WriteArray(type, value);
            }
            else if (type.IsUnityEngineObject())
            {
                WriteUnityEngineObject(value);
            }
            else if (type.IsStruct())
            {
                // Only custom value types match here. Primitives not handled above, such as long
                // or short, are not structs by IsStruct and fall through to the exception.
                WriteStruct(type, value);
            }
            else if (type.GetTypeInfo().IsEnum)
            {
                WriteEnum(value);
            }
            else if (type == typeof(GUIStyle))
            {
                WriteGUIStyle((GUIStyle)value);
            }
            else if (type == typeof(RectOffset))
            {
                WriteRectOffset((RectOffset)value);
            }
            else if (type == typeof(AnimationCurve))
            {
                WriteAnimationCurve((AnimationCurve)value);
            }
            else if (type.GetTypeInfo().IsClass)
            {
                // Write out fields from the object, but only if the instance is
                // not null -- references that are null will allocate garbage.
                if (value == null)
                    return true;

                // Fields are written by Serialization, which is handed this writer to write them.
                Serialization.SerializeFieldsOf(value, type, this);
            }
            else
            {
                // Reached by any type that no branch matches, for example long, decimal or an
                // interface type.
                throw new ArgumentException("SerializationWriter::WriteValue " + type.FullName + " could not be written");
            }

            // Returns false for every value that was written. True is returned only above, for a
            // null class instance.
            return false;
        }
    }
}
