// Stand-in for the engine's managed assembly (UnityEngine.CoreModule): the serialization
// interfaces that the bridge implements, with the members of its implementing classes, and the
// holders through which the engine reaches the instances the bridge installs.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public interface IPPtrRemapper
    {
        object GetNewInstanceToReplaceOldInstance(object value);
        bool CanExecuteSerializationCallbacks();
    }

    public interface ISerializedStateReader
    {
        void Align();
        sbyte ReadSByte();
        byte ReadByte();
        char ReadChar();
        short ReadInt16();
        ushort ReadUInt16();
        int ReadInt32();
        uint ReadUInt32();
        long ReadInt64();
        ulong ReadUInt64();
        float ReadSingle();
        double ReadDouble();
        bool ReadBoolean();
        string ReadString();
        object ReadUnityEngineObject();
        object ReadGUIStyle();
        object ReadRectOffset();
        object ReadAnimationCurve();
        object ReadGradient();
        Matrix4x4 ReadMatrix4x4();
        Color32 ReadColor32();
        PropertyName ReadPropertyName();
        List<byte> ReadListOfByte();
        byte[] ReadArrayOfByte();
    }

    public interface ISerializedStateWriter
    {
        void Align();
        void WriteSByte(sbyte value);
        void WriteByte(byte value);
        void WriteChar(char value);
        void WriteInt16(short value);
        void WriteUInt16(ushort value);
        void WriteInt32(int value);
        void WriteUInt32(uint value);
        void WriteInt64(long value);
        void WriteUInt64(ulong value);
        void WriteSingle(float value);
        void WriteDouble(double value);
        void WriteBoolean(bool value);
        void WriteString(string value);
        void WriteUnityEngineObject(object value);
        void WriteGUIStyle(object value);
        void WriteRectOffset(object value);
        void WriteAnimationCurve(object value);
        void WriteGradient(object value);
        void WriteMatrix4x4(ref Matrix4x4 value);
        void WriteColor32(Color32 value);
        void WritePropertyName(ref PropertyName propertyName);
        void WriteArrayOfByte(byte[] value);
        void WriteListOfByte(List<byte> value);
    }

    public interface ISerializedNamedStateReader
    {
        void Align();
        bool ReadBoolean(IntPtr fieldName);
        SByte ReadSByte(IntPtr fieldName);
        Byte ReadByte(IntPtr fieldName);
        Char ReadChar(IntPtr fieldName);
        Int16 ReadInt16(IntPtr fieldName);
        UInt16 ReadUInt16(IntPtr fieldName);
        Int32 ReadInt32(IntPtr fieldName);
        UInt32 ReadUInt32(IntPtr fieldName);
        Int64 ReadInt64(IntPtr fieldName);
        UInt64 ReadUInt64(IntPtr fieldName);
        Single ReadSingle(IntPtr fieldName);
        Double ReadDouble(IntPtr fieldName);
        String ReadString(IntPtr fieldName);
        object ReadUnityEngineObject(IntPtr fieldName);
        AnimationCurve ReadAnimationCurve(IntPtr fieldName);
        Gradient ReadGradient(IntPtr fieldName);
        object ReadGUIStyle(IntPtr fieldName);
        RectOffset ReadRectOffset(IntPtr fieldName);
        Color32 ReadColor32(IntPtr fieldName);
        Matrix4x4 ReadMatrix4x4(IntPtr fieldName);
        PropertyName ReadPropertyName(IntPtr fieldName);
        byte[] ReadArrayOfByte(IntPtr fieldName);
        List<byte> ReadListOfByte(IntPtr fieldName);
        void BeginMetaGroup(IntPtr name);
        void EndMetaGroup();
        Int32 BeginSequenceGroup(IntPtr name);
    }

    public interface ISerializedNamedStateWriter
    {
        void Align();
        void WriteBoolean(bool data, IntPtr fieldName);
        void WriteSByte(SByte data, IntPtr fieldName);
        void WriteByte(Byte data, IntPtr fieldName);
        void WriteChar(Char data, IntPtr fieldName);
        void WriteInt16(Int16 data, IntPtr fieldName);
        void WriteUInt16(UInt16 data, IntPtr fieldName);
        void WriteInt32(Int32 data, IntPtr fieldName);
        void WriteUInt32(UInt32 data, IntPtr fieldName);
        void WriteInt64(Int64 data, IntPtr fieldName);
        void WriteUInt64(UInt64 data, IntPtr fieldName);
        void WriteSingle(Single data, IntPtr fieldName);
        void WriteDouble(Double data, IntPtr fieldName);
        void WriteString(String data, IntPtr fieldName);
        void WriteUnityEngineObject(Object data, IntPtr fieldName);
        void WriteAnimationCurve(AnimationCurve data, IntPtr fieldName);
        void WriteGradient(Gradient data, IntPtr fieldName);
        void WriteGUIStyle(object _data, IntPtr fieldName);
        void WriteRectOffset(RectOffset data, IntPtr fieldName);
        void WriteColor32(Color32 data, IntPtr fieldName);
        void WriteMatrix4x4(ref Matrix4x4 data, IntPtr fieldName);
        void WritePropertyName(ref PropertyName value, IntPtr fieldName);
        void WriteArrayOfByte(byte[] byteArray, IntPtr fieldName);
        void WriteListOfByte(List<byte> byteList, IntPtr fieldName);
        void BeginMetaGroup(IntPtr name);
        void EndMetaGroup();
        void BeginSequenceGroup(IntPtr name, Int32 sequenceLength);
    }
}

namespace UnityEngine.Serialization
{
    public static class SerializedStateReader
    {
        public static ISerializedStateReader Instance { get; private set; }

        public static void SetInstance(ISerializedStateReader reader)
        {
            Instance = reader;
        }
    }

    public static class SerializedStateWriter
    {
        public static ISerializedStateWriter Instance { get; private set; }

        public static void SetInstance(ISerializedStateWriter writer)
        {
            Instance = writer;
        }
    }

    public static class SerializedNamedStateReader
    {
        public static ISerializedNamedStateReader Instance { get; private set; }

        public static void SetInstance(ISerializedNamedStateReader reader)
        {
            Instance = reader;
        }
    }

    public static class SerializedNamedStateWriter
    {
        public static ISerializedNamedStateWriter Instance { get; private set; }

        public static void SetInstance(ISerializedNamedStateWriter writer)
        {
            Instance = writer;
        }
    }

    public static class PPtrRemapper
    {
        public static IPPtrRemapper Instance { get; private set; }

        public static void SetInstance(IPPtrRemapper remapper)
        {
            Instance = remapper;
        }
    }
}
