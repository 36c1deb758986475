/*
 * Writes named fields into a serialized state through the same transfer-function table the reader
 * uses, so each value is passed by address. Value-type parameters are local copies whose address
 * is taken. Strings and byte arrays are pinned with fixed for the duration of the call. Unity
 * wrapper classes pass their native m_Ptr, or IntPtr.Zero when null, and Unity object references
 * are reduced to an instance ID, with 0 for null. A byte list opens a sequence group with its
 * count, writes each byte unnamed, and then closes the group with EndMetaGroup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace WinRTBridge
{
    internal class NamedSerializationWriter : ISerializedNamedStateWriter
    {
        NamedSerializationTransferFunctions transferFunctions;
        public NamedSerializationWriter(NamedSerializationTransferFunctions transferFunctions)
        {
            this.transferFunctions = transferFunctions;
        }

        public void Align(){
            transferFunctions.alignTransfer ();
        }

        /// <summary>
        /// Parameters are copies, so taking their address lets the pointer-based transfer functions
        /// see the value without touching the caller's variable.
        /// </summary>
        public unsafe void WriteBoolean(bool data, IntPtr fieldName){
            transferFunctions.booleanTransfer ((byte*)&data, fieldName);
        }

        public unsafe void WriteSByte(SByte data, IntPtr fieldName){
            transferFunctions.sbyteTransfer (&data, fieldName);
        }

        public unsafe void WriteByte(Byte data, IntPtr fieldName){
            transferFunctions.byteTransfer (&data, fieldName);
        }

        public unsafe void WriteChar(Char data, IntPtr fieldName){
            transferFunctions.charTransfer (&data, fieldName);
        }

        public unsafe void WriteInt16(Int16 data, IntPtr fieldName){
            transferFunctions.int16Transfer (&data, fieldName);
        }

        public unsafe void WriteUInt16(UInt16 data, IntPtr fieldName){
            transferFunctions.uint16Transfer (&data, fieldName);
        }

        public unsafe void WriteInt32(Int32 data, IntPtr fieldName){
            transferFunctions.int32Transfer (&data, fieldName);
        }

        public unsafe void WriteUInt32(UInt32 data, IntPtr fieldName){
            transferFunctions.uint32Transfer (&data, fieldName);
        }
        public unsafe void WriteInt64(Int64 data, IntPtr fieldName){
            transferFunctions.int64Transfer (&data, fieldName);
        }
        public unsafe void WriteUInt64(UInt64 data, IntPtr fieldName){
            transferFunctions.uint64Transfer (&data, fieldName);
        }

        public unsafe void WriteSingle(Single data, IntPtr fieldName){
            transferFunctions.singleTransfer (&data, fieldName);
        }

        public unsafe void WriteDouble(Double data, IntPtr fieldName){
            transferFunctions.doubleTransfer (&data, fieldName);
        }

        public void WriteString(String data, IntPtr fieldName){
            unsafe {
                // fixed pins the string so its characters cannot move while stringTransfer reads
                // them; the pointer is valid only inside this block.
                fixed (char *chars = data) {
                    char* str = chars;
                    // stringTransfer takes a char**, so a local copy of the pinned pointer
                    // supplies the address to pass.
                    transferFunctions.stringTransfer (&str, fieldName);
                }
            }
        }

        public unsafe void WriteUnityEngineObject(UnityEngine.Object data, IntPtr fieldName){
            // The comparison uses UnityEngine.Object's overloaded equality, so an object whose
            // native side is destroyed also writes 0.
            int id = (data != null) ? data.GetInstanceID () : 0;
            transferFunctions.pptrTransfer (&id, fieldName);
        }

        public void WriteAnimationCurve(AnimationCurve data, IntPtr fieldName){
            transferFunctions.animationCurveTransfer (data != null ? data.m_Ptr : System.IntPtr.Zero, fieldName);
        }

        public void WriteGradient(Gradient data, IntPtr fieldName){
            transferFunctions.gradientTransfer (data != null ? data.m_Ptr : System.IntPtr.Zero, fieldName);
        }

        public void WriteGUIStyle(object _data, IntPtr fieldName){
            var data = _data as GUIStyle;
            transferFunctions.guiStyleTransfer (data != null ? data.m_Ptr : System.IntPtr.Zero, fieldName);
        }

        public void WriteRectOffset(RectOffset data, IntPtr fieldName){
            transferFunctions.rectOffsetTransfer (data != null ? data.m_Ptr : System.IntPtr.Zero, fieldName);
        }

        public unsafe void WriteColor32(Color32 data, IntPtr fieldName){
            transferFunctions.color32Transfer (&data, fieldName);
        }

        public unsafe void WriteMatrix4x4(ref Matrix4x4 data, IntPtr fieldName){
            // The ref parameter can refer to movable caller storage, so fixed pins it, and the
            // 64-byte matrix is passed without a copy.
            fixed (Matrix4x4* matrix = &data) {
                transferFunctions.matrix4x4Transfer (matrix, fieldName);
            }
        }

        public unsafe void WritePropertyName(ref PropertyName value, IntPtr fieldName)
        {
            // Copying into a local gives a stack address without a fixed statement, and the
            // caller's value is not affected by the call.
            PropertyName copy = value;
            transferFunctions.propertyNameTransfer(&copy, fieldName);
        }
            
        public void WriteArrayOfByte(byte[] byteArray, IntPtr fieldName){
            unsafe {
                fixed (byte *bytes = byteArray) {
                    byte* dataPointer = bytes;
                    // byteArray must be non-null because Length is read. For an empty array, fixed
                    // yields a null pointer, which is sent with a size of 0.
                    int size = byteArray.Length;
                    transferFunctions.byteArrayTransfer (&dataPointer, &size, fieldName); 
                }
            }
        }

        public void WriteListOfByte(List<byte> byteList, IntPtr fieldName){
            // The count is written up front so NamedSerializationReader.ReadListOfByte can presize
            // its list; byteList must be non-null.
            this.BeginSequenceGroup (fieldName, byteList.Count);
            IntPtr unname = IntPtr.Zero;
            foreach (byte b in byteList) {
                this.WriteByte(b, unname);
            }
            this.EndMetaGroup ();
        }

        public void BeginMetaGroup(IntPtr name){
            transferFunctions.beginMetaGroup (name);
        }

        public void EndMetaGroup(){
            transferFunctions.endMetaGroup ();
        }
        /// <summary>
        /// sequenceLength is a by-value parameter, so its address is that of a local copy, while
        /// the reader's version receives the same slot back as an output.
        /// </summary>
        public unsafe void BeginSequenceGroup(IntPtr name, Int32 sequenceLength){
            transferFunctions.beginSequenceGroup (name, &sequenceLength);
        }

    }
}
