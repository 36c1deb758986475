/*
 * Reads named fields from a serialized state through a table of transfer functions, one per data
 * type, each given the field name as an IntPtr. Value types are read by passing the address of an
 * uninitialized local, which the transfer call fills, and then returning that local. Strings and
 * byte arrays come back as temporary buffers; they are copied into managed objects and then
 * released with freeTemporaryMemory. Unity wrapper classes are created first, and their native
 * m_Ptr is handed over to be filled. Lists are read as a sequence group whose reported length
 * drives the loop, and the group is closed with EndMetaGroup.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;

namespace WinRTBridge
{
    internal class NamedSerializationReader : ISerializedNamedStateReader
    {
        /// <summary>
        /// NamedSerializationWriter uses the same function table type, so every transfer call takes
        /// a pointer. This reader depends on the call filling whatever the pointer addresses.
        /// </summary>
        NamedSerializationTransferFunctions transferFunctions;
        public NamedSerializationReader(NamedSerializationTransferFunctions transferFunctions)
        {
            this.transferFunctions = transferFunctions;
        }

        public void Align(){
            transferFunctions.alignTransfer ();
        }

        /// <summary>
        /// A managed bool occupies one byte, so booleanTransfer receives the local's address as a
        /// byte*.
        /// </summary>
        public unsafe bool ReadBoolean(IntPtr fieldName){
            bool data;
            transferFunctions.booleanTransfer ((byte*)&data, fieldName);
            return data;
        }

        public unsafe SByte ReadSByte(IntPtr fieldName){
            SByte data;
            transferFunctions.sbyteTransfer (&data, fieldName);
            return data;
        }

        public unsafe Byte ReadByte(IntPtr fieldName){
            Byte data;
            transferFunctions.byteTransfer (&data, fieldName);
            return data;
        }

        public unsafe Char ReadChar(IntPtr fieldName){
            Char data;
            transferFunctions.charTransfer (&data, fieldName);
            return data;
        }

        public unsafe Int16 ReadInt16(IntPtr fieldName){
            Int16 data;
            transferFunctions.int16Transfer (&data, fieldName);
            return data;
        }

        public unsafe UInt16 ReadUInt16(IntPtr fieldName){
            UInt16 data;
            transferFunctions.uint16Transfer (&data, fieldName);
            return data;
        }

        public unsafe Int32 ReadInt32(IntPtr fieldName){
            Int32 data;
            transferFunctions.int32Transfer (&data, fieldName);
            return data;
        }

        public unsafe UInt32 ReadUInt32(IntPtr fieldName){
            UInt32 data;
            transferFunctions.uint32Transfer (&data, fieldName);
            return data;
        }
        public unsafe Int64 ReadInt64(IntPtr fieldName){
            Int64 data;
            transferFunctions.int64Transfer (&data, fieldName);
            return data;
        }
        public unsafe UInt64 ReadUInt64(IntPtr fieldName){
            UInt64 data;
            transferFunctions.uint64Transfer (&data, fieldName);
            return data;
        }

        public unsafe Single ReadSingle(IntPtr fieldName){
            Single data;
            transferFunctions.singleTransfer (&data, fieldName);
            return data;
        }

        public unsafe Double ReadDouble(IntPtr fieldName){
            Double data;
            transferFunctions.doubleTransfer (&data, fieldName);
            return data;
        }
        public unsafe String ReadString(IntPtr fieldName){
            char* stringPtr;
            transferFunctions.stringTransfer (&stringPtr, fieldName);
            // new string(char*) copies characters up to the first '\0', so the copy has to be made
            // here, before the buffer is released on the next line.
            string ret = new string (stringPtr);
            transferFunctions.freeTemporaryMemory (stringPtr);
            return ret;
        }

        /// <summary>
        /// The transfer yields a 64-bit GC handle rather than an object, and GCHandledObjects turns
        /// it back into the managed object.
        /// </summary>
        public unsafe object ReadUnityEngineObject(IntPtr fieldName){
            long handle;
            transferFunctions.unityEngineObjectTransfer (&handle, fieldName);
            return GCHandledObjects.GCHandleToObject(handle);
        }

        /// <summary>
        /// A new AnimationCurve supplies its native object through m_Ptr, and the transfer writes
        /// into that native object, so the returned managed curve holds the read data. Gradient,
        /// GUIStyle and RectOffset below follow the same pattern.
        /// </summary>
        public AnimationCurve ReadAnimationCurve(IntPtr fieldName){
            AnimationCurve data = new AnimationCurve ();
            transferFunctions.animationCurveTransfer (data.m_Ptr, fieldName);
            return data;

        }

        public Gradient ReadGradient(IntPtr fieldName){
            Gradient data = new Gradient ();
            transferFunctions.gradientTransfer (data.m_Ptr, fieldName);
            return data;
        }

        public object ReadGUIStyle(IntPtr fieldName){
            GUIStyle data = new GUIStyle ();
            transferFunctions.guiStyleTransfer (data.m_Ptr, fieldName);
            return data;
         }

        public RectOffset ReadRectOffset(IntPtr fieldName){
            RectOffset data = new RectOffset ();
            transferFunctions.rectOffsetTransfer (data.m_Ptr, fieldName);
            return data;
        }

        public unsafe Color32 ReadColor32(IntPtr fieldName){
            Color32 data;
            transferFunctions.color32Transfer (&data, fieldName);
            return data;
        }

        public unsafe Matrix4x4 ReadMatrix4x4(IntPtr fieldName){
            Matrix4x4 data;
            transferFunctions.matrix4x4Transfer (&data, fieldName);
            return data;
        }

        public unsafe PropertyName ReadPropertyName(IntPtr fieldName){
            PropertyName data;
            transferFunctions.propertyNameTransfer (&data, fieldName);
            return data;
        }

        public unsafe byte[] ReadArrayOfByte(IntPtr fieldName){
            byte* dataPointer;
            int size;
            transferFunctions.byteArrayTransfer (&dataPointer, &size, fieldName);
            // size comes from the transfer. A size of 0 gives an empty array, and Marshal.Copy
            // then copies nothing.
            byte[] data = new byte[size];
            System.Runtime.InteropServices.Marshal.Copy (new IntPtr (dataPointer), data, 0, size);
            // The buffer is freed only after Marshal.Copy has moved all size bytes into the
            // managed array.
            transferFunctions.freeTemporaryMemory (dataPointer);
            return data;
        }

        /// <summary>
        /// Mirror of NamedSerializationWriter.WriteListOfByte: a sequence group of unnamed bytes,
        /// read into a list presized to the reported length.
        /// </summary>
        public List<byte> ReadListOfByte(IntPtr fieldName){
            int size = this.BeginSequenceGroup (fieldName);
            List<byte> data = new List<byte> (size);
            for (int i = 0; i < size; i++) {
                // IntPtr.Zero as the field name marks each element as unnamed inside the sequence
                // group.
                data.Add (this.ReadByte (IntPtr.Zero));
            }
            // A sequence group is closed through EndMetaGroup; there is no separate end call for
            // sequences.
            this.EndMetaGroup ();
            return data;
        }

        public void BeginMetaGroup(IntPtr name){
            transferFunctions.beginMetaGroup (name);
        }

        public void EndMetaGroup(){
            transferFunctions.endMetaGroup ();
        }
        /// <summary>
        /// beginSequenceGroup writes the group's element count into length, and callers use that
        /// count to decide how many elements to read.
        /// </summary>
        public unsafe Int32 BeginSequenceGroup(IntPtr name){
            Int32 length;
            transferFunctions.beginSequenceGroup (name, &length);
            return length;
        }

    }
}
