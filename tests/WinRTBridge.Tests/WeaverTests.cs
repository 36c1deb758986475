/*
 * Plays the engine's side of serialization. Unmanaged callbacks are handed to the bridge's setup
 * methods; the writer then pushes each value through them into one byte list, and the reader pulls
 * the same bytes back in the same order. Shared static state ties the two passes together: writing
 * decides whether Move appends or copies out, position tracks the reader, and passed carries
 * strings, byte arrays and sequence lengths from the write pass to the read pass in first-in,
 * first-out order. Start must be called before each pass, and each read pass depends on the write
 * pass having run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.Serialization;
using Xunit;

namespace BridgeTests
{
    /// <summary>
    /// The engine's serialized stream, reached through native function pointers as the player
    /// hands them over: one byte stream, and queues for what is passed by address.
    /// </summary>
    public unsafe class WeaverTests
    {
        /// <summary>
        /// Holds every byte the write pass moved; the read pass consumes it from position.
        /// </summary>
        static readonly List<byte> stream = new List<byte>();
        static int position;
        /// <summary>
        /// Selects the direction of every callback and is set only by Start.
        /// </summary>
        static bool writing;
        /// <summary>
        /// Holds names and markers in callback order, so the read pass can be compared with the
        /// write pass.
        /// </summary>
        static readonly List<string> events = new List<string>();
        /// <summary>
        /// Holds the native pointers handed to the struct callbacks; a null object, or one of
        /// another type, shows up as 0.
        /// </summary>
        static readonly List<long> structPointers = new List<long>();
        /// <summary>
        /// Holds values passed by address rather than through the stream. The read pass dequeues
        /// them in the order the write pass enqueued them.
        /// </summary>
        static readonly Queue<object> passed = new Queue<object>();
        /// <summary>
        /// Holds the blocks allocated for the reader. Each must come back through
        /// FreeTemporaryMemory, which records it in freed.
        /// </summary>
        static readonly List<IntPtr> lent = new List<IntPtr>();
        static readonly List<IntPtr> freed = new List<IntPtr>();

        /// <summary>
        /// Writing appends size bytes from data. Reading copies the next size bytes from position
        /// into data and advances, so reads must mirror writes exactly in size and order.
        /// </summary>
        static void Move(void* data, int size)
        {
            if (writing)
            {
                stream.AddRange(new ReadOnlySpan<byte>(data, size).ToArray());
            }
            else
            {
                stream.Skip(position).Take(size).ToArray().CopyTo(new Span<byte>(data, size));
                position += size;
            }
        }

        /// <summary>
        /// Reads a four-byte instance id. 0 becomes a null handle; any other id becomes the engine
        /// object registered under it.
        /// </summary>
        static long HandleFromStream()
        {
            int instanceId;
            Move(&instanceId, 4);
            return Player.Handle(instanceId == 0 ? null : Player.EngineObjects[instanceId]);
        }

        /// <summary>
        /// Writing pads with zero bytes to a multiple of four, and reading rounds position up the
        /// same way, so 53 becomes 56.
        /// </summary>
        [UnmanagedCallersOnly] static void Align() { events.Add("align"); if (writing) while (stream.Count % 4 != 0) stream.Add(0); else position = (position + 3) / 4 * 4; }
        [UnmanagedCallersOnly] static void Transfer(long ptr, int size) { Move((void*)ptr, size); }
        [UnmanagedCallersOnly] static void WritePPtr(int instanceId) { Move(&instanceId, 4); }
        [UnmanagedCallersOnly] static long ReadPPtr() { return HandleFromStream(); }
        [UnmanagedCallersOnly] static void TransferStruct(long ptr) { structPointers.Add(ptr); }
        [UnmanagedCallersOnly] static void TransferPropertyName(PropertyName* name) { Move(name, sizeof(PropertyName)); }
        /// <summary>
        /// Looks up the replacement under the negated old id, which is where the remapper test
        /// stores it.
        /// </summary>
        [UnmanagedCallersOnly] static long Remap(int oldInstanceId) { return Player.Handle(Player.EngineObjects[-oldInstanceId]); }

        /// <summary>
        /// A zero name pointer gives null, which is how unnamed elements show up in events.
        /// </summary>
        static void Named(nint name) { events.Add(Marshal.PtrToStringUTF8(name)); }
        [UnmanagedCallersOnly] static void Named1(void* data, nint name) { Named(name); Move(data, 1); }
        [UnmanagedCallersOnly] static void Named2(void* data, nint name) { Named(name); Move(data, 2); }
        [UnmanagedCallersOnly] static void Named4(void* data, nint name) { Named(name); Move(data, 4); }
        [UnmanagedCallersOnly] static void Named8(void* data, nint name) { Named(name); Move(data, 8); }
        [UnmanagedCallersOnly] static void Named64(void* data, nint name) { Named(name); Move(data, 64); }
        /// <summary>
        /// Object fields travel as instance ids in the stream and come back as handles written to
        /// *data.
        /// </summary>
        [UnmanagedCallersOnly] static void NamedObject(long* data, nint name) { Named(name); *data = HandleFromStream(); }
        [UnmanagedCallersOnly] static void NamedPointer(nint data, nint name) { Named(name); structPointers.Add(data); }
        [UnmanagedCallersOnly] static void BeginMetaGroup(nint name) { events.Add("begin " + Marshal.PtrToStringUTF8(name)); }
        [UnmanagedCallersOnly] static void EndMetaGroup() { events.Add("end"); }

        /// <summary>
        /// Writing copies the string out of native memory into passed. Reading hands back a new
        /// UTF-16 block holding the queued string and records it in lent, so its release can be
        /// checked.
        /// </summary>
        [UnmanagedCallersOnly]
        static void NamedString(char** data, nint name)
        {
            Named(name);
            if (writing)
                passed.Enqueue(new string(*data));
            else
                lent.Add((IntPtr)(*data = (char*)Marshal.StringToCoTaskMemUni((string)passed.Dequeue())));
        }

        /// <summary>
        /// Writing queues a copy of the bytes. Reading allocates a block, copies the queued bytes
        /// into it, and sets both the pointer and *length.
        /// </summary>
        [UnmanagedCallersOnly]
        static void NamedBytes(byte** data, int* length, nint name)
        {
            Named(name);
            if (writing)
            {
                passed.Enqueue(new ReadOnlySpan<byte>(*data, *length).ToArray());
                return;
            }
            var bytes = (byte[])passed.Dequeue();
            lent.Add((IntPtr)(*data = (byte*)Marshal.AllocCoTaskMem(bytes.Length)));
            Marshal.Copy(bytes, 0, (IntPtr)(*data), *length = bytes.Length);
        }

        /// <summary>
        /// The sequence length travels through passed rather than the stream, so the read pass
        /// learns it from the write pass. Both passes record the same event text.
        /// </summary>
        [UnmanagedCallersOnly]
        static void BeginSequenceGroup(nint name, int* length)
        {
            if (writing)
                passed.Enqueue(*length);
            else
                *length = (int)passed.Dequeue();
            events.Add("sequence " + Marshal.PtrToStringUTF8(name) + " " + *length);
        }

        /// <summary>
        /// The reader's callback for returning blocks it was lent; the test checks that these equal
        /// lent.
        /// </summary>
        [UnmanagedCallersOnly]
        static void FreeTemporaryMemory(void* data)
        {
            freed.Add((IntPtr)data);
            Marshal.FreeCoTaskMem((IntPtr)data);
        }

        /// <summary>
        /// Read mode keeps the stream so it can be replayed, while events, structPointers and
        /// position are reset for either pass.
        /// </summary>
        static void Start(bool write)
        {
            writing = write;
            position = 0;
            if (write)
                stream.Clear();
            events.Clear();
            structPointers.Clear();
        }

        [Fact]
        public void WeaverWriterAndReaderMoveEachKindThroughTheStream()
        {
            // All four struct slots share one recording callback, so structPointers collects every
            // struct kind in call order.
            long align = (long)(delegate* unmanaged<void>)&Align, transfer = (long)(delegate* unmanaged<long, int, void>)&Transfer;
            long transferStruct = (long)(delegate* unmanaged<long, void>)&TransferStruct, propertyName = (long)(delegate* unmanaged<PropertyName*, void>)&TransferPropertyName;
            Player.Bridge.SetupSerializationWriter(align, transfer, (long)(delegate* unmanaged<int, void>)&WritePPtr, transferStruct, transferStruct, transferStruct, transferStruct, propertyName);
            Player.Bridge.SetupSerializationReader(align, transfer, (long)(delegate* unmanaged<long>)&ReadPPtr, transferStruct, transferStruct, transferStruct, transferStruct, propertyName);
            var writer = SerializedStateWriter.Instance;
            var reader = SerializedStateReader.Instance;
            var hero = Player.Engine<GameObject>();
            var matrix = Player.CountingMatrix();
            var name = new PropertyName { id = 77 };

            Start(true);
            // The primitive sizes add up to 45: 1+1+2+2+2+4+4+8+8+4+8+1.
            writer.WriteSByte(-3); writer.WriteByte(200); writer.WriteChar('x'); writer.WriteInt16(-300); writer.WriteUInt16(60000); writer.WriteInt32(-70000);
            writer.WriteUInt32(4000000000); writer.WriteInt64(-5L << 40); writer.WriteUInt64(ulong.MaxValue); writer.WriteSingle(1.5f); writer.WriteDouble(2.25); writer.WriteBoolean(true);
            writer.WriteString("héllo");
            // 45 bytes of primitives, the length, six UTF-8 bytes, padded to four.
            Assert.Equal(56, stream.Count);
            writer.WriteByte(9);
            // A null string reads back as an empty string.
            writer.WriteString(null);
            writer.WriteArrayOfByte(new byte[] { 1, 2, 3 });
            writer.WriteListOfByte(new List<byte> { 4, 5 });
            int matrixAt = stream.Count;
            writer.WriteMatrix4x4(ref matrix);
            // The first sixteen matrix bytes must read as the floats 0, 4, 8, 12, which fixes the
            // element order the writer emits for CountingMatrix.
            Assert.Equal(new[] { 0f, 4, 8, 12 }, Enumerable.Range(0, 4).Select(i => BitConverter.ToSingle(stream.ToArray(), matrixAt + 4 * i)));
            writer.WriteColor32(new Color32 { r = 1, g = 2, b = 3, a = 4 });
            writer.WritePropertyName(ref name);
            writer.WriteUnityEngineObject(hero);
            writer.WriteUnityEngineObject(null);
            // Each struct-backed object passes its m_Ptr to the struct callback, and a null one
            // passes 0.
            writer.WriteGUIStyle(new GUIStyle { m_Ptr = new IntPtr(0x11) });
            writer.WriteRectOffset(new RectOffset { m_Ptr = new IntPtr(0x12) });
            writer.WriteAnimationCurve(null);
            writer.WriteGradient(new Gradient { m_Ptr = new IntPtr(0x14) });
            writer.Align();
            Assert.Equal(new long[] { 0x11, 0x12, 0, 0x14 }, structPointers);
            // The whole write pass makes exactly three align callbacks.
            Assert.Equal(new[] { "align", "align", "align" }, events);

            Start(false);
            Assert.Equal(new object[] { (sbyte)-3, (byte)200, 'x', (short)-300, (ushort)60000, -70000, 4000000000u, -5L << 40, ulong.MaxValue, 1.5f, 2.25, true, "héllo", (byte)9, "" },
                new object[] { reader.ReadSByte(), reader.ReadByte(), reader.ReadChar(), reader.ReadInt16(), reader.ReadUInt16(), reader.ReadInt32(), reader.ReadUInt32(), reader.ReadInt64(), reader.ReadUInt64(), reader.ReadSingle(), reader.ReadDouble(), reader.ReadBoolean(), reader.ReadString(), reader.ReadByte(), reader.ReadString() });
            Assert.Equal(new byte[] { 1, 2, 3 }, reader.ReadArrayOfByte());
            Assert.Equal(new List<byte> { 4, 5 }, reader.ReadListOfByte());
            Assert.Equal(matrix, reader.ReadMatrix4x4());
            Assert.Equal(new Color32 { r = 1, g = 2, b = 3, a = 4 }, reader.ReadColor32());
            Assert.Equal(name, reader.ReadPropertyName());
            Assert.Same(hero, reader.ReadUnityEngineObject());
            Assert.Null(reader.ReadUnityEngineObject());
            // Reading struct-backed objects creates new instances and still hands four pointers to
            // the struct callback.
            Assert.Equal(new[] { typeof(GUIStyle), typeof(RectOffset), typeof(AnimationCurve), typeof(Gradient) },
                new[] { reader.ReadGUIStyle(), reader.ReadRectOffset(), reader.ReadAnimationCurve(), reader.ReadGradient() }.Select(o => o.GetType()));
            Assert.Equal(4, structPointers.Count);
            reader.Align();
            // The reader consumed the stream exactly, so the two passes agree byte for byte.
            Assert.Equal(stream.Count, position);
        }

        [Fact]
        public void RemapperSwapsInstancesAndGatesSerializationCallbacks()
        {
            var utils = Player.Bridge.Utils;
            // With no remapper set, CanExecuteSerializationCallbacks stays false even after it is
            // set to true. Once a remapper is set, the flag follows the setter and is visible
            // through PPtrRemapper.Instance.
            PPtrRemapper.SetInstance(null);
            utils.CanExecuteSerializationCallbacks = true;
            Assert.False(utils.CanExecuteSerializationCallbacks);

            Player.Bridge.SetupSerializationRemapper((long)(delegate* unmanaged<int, long>)&Remap);
            Assert.True(utils.CanExecuteSerializationCallbacks);
            utils.CanExecuteSerializationCallbacks = false;
            Assert.False(utils.CanExecuteSerializationCallbacks);
            Assert.False(PPtrRemapper.Instance.CanExecuteSerializationCallbacks());

            var old = new GameObject();
            var replacement = new GameObject();
            // Remap receives the old id and reads the negated key.
            Player.EngineObjects[-old.GetInstanceID()] = replacement;
            Assert.Same(replacement, PPtrRemapper.Instance.GetNewInstanceToReplaceOldInstance(old));
            // An object that is not an engine object has no replacement and yields null.
            Assert.Null(PPtrRemapper.Instance.GetNewInstanceToReplaceOldInstance("not an engine object"));
        }

        /// <summary>
        /// Caches one native UTF-8 copy per name, so the same pointer is passed in both passes;
        /// entries are kept for the life of the process.
        /// </summary>
        static readonly Dictionary<string, IntPtr> names = new Dictionary<string, IntPtr>();

        static IntPtr N(string name)
        {
            if (!names.TryGetValue(name, out IntPtr native))
                names[name] = native = Marshal.StringToCoTaskMemUTF8(name);
            return native;
        }

        [Fact]
        public void NamedWriterAndReaderHandTheFieldNamesThrough()
        {
            // The order of functions is the slot layout the named setup reads, and several slots
            // share a size-only callback such as Named4.
            IntPtr* table = stackalloc IntPtr[28];
            IntPtr named1 = (IntPtr)(delegate* unmanaged<void*, nint, void>)&Named1, named2 = (IntPtr)(delegate* unmanaged<void*, nint, void>)&Named2;
            IntPtr named4 = (IntPtr)(delegate* unmanaged<void*, nint, void>)&Named4, named8 = (IntPtr)(delegate* unmanaged<void*, nint, void>)&Named8;
            IntPtr pointer = (IntPtr)(delegate* unmanaged<nint, nint, void>)&NamedPointer;
            IntPtr[] functions =
            {
                (IntPtr)(delegate* unmanaged<void>)&Align, named1, named1, named2, named2, named2, named4, named4, named8, named8, named4, named8, named1,
                (IntPtr)(delegate* unmanaged<char**, nint, void>)&NamedString, (IntPtr)(delegate* unmanaged<byte**, int*, nint, void>)&NamedBytes,
                (IntPtr)(delegate* unmanaged<long*, nint, void>)&NamedObject, named4, pointer, pointer, pointer, pointer,
                (IntPtr)(delegate* unmanaged<void*, nint, void>)&Named64, named4, named4,
                (IntPtr)(delegate* unmanaged<nint, void>)&BeginMetaGroup, (IntPtr)(delegate* unmanaged<void>)&EndMetaGroup,
                (IntPtr)(delegate* unmanaged<nint, int*, void>)&BeginSequenceGroup, (IntPtr)(delegate* unmanaged<void*, void>)&FreeTemporaryMemory
            };
            functions.CopyTo(new Span<IntPtr>(table, 28));
            Player.Bridge.SetupNamedSerializationWriter((long)table);
            Player.Bridge.SetupNamedSerializationReader((long)table);
            var writer = SerializedNamedStateWriter.Instance;
            var reader = SerializedNamedStateReader.Instance;
            var hero = Player.Engine<GameObject>();
            var matrix = Player.CountingMatrix();
            var name = new PropertyName { id = 77 };

            Start(true);
            writer.WriteSByte(-3, N("sb")); writer.WriteByte(200, N("b")); writer.WriteChar('x', N("c")); writer.WriteInt16(-300, N("i16")); writer.WriteUInt16(60000, N("u16"));
            writer.WriteInt32(-70000, N("i32")); writer.WriteUInt32(4000000000, N("u32")); writer.WriteInt64(-5L << 40, N("i64")); writer.WriteUInt64(ulong.MaxValue, N("u64"));
            writer.WriteSingle(1.5f, N("f")); writer.WriteDouble(2.25, N("d")); writer.WriteBoolean(true, N("flag"));
            writer.WriteString("héllo", N("s"));
            writer.WriteArrayOfByte(new byte[] { 1, 2, 3 }, N("bytes"));
            writer.WriteUnityEngineObject(hero, N("hero"));
            writer.WriteAnimationCurve(new AnimationCurve { m_Ptr = new IntPtr(0x21) }, N("curve"));
            writer.WriteGradient(null, N("gradient"));
            writer.WriteGUIStyle("not a style", N("style"));
            writer.WriteRectOffset(new RectOffset { m_Ptr = new IntPtr(0x24) }, N("offset"));
            writer.WriteMatrix4x4(ref matrix, N("matrix")); writer.WriteColor32(new Color32 { r = 1, g = 2, b = 3, a = 4 }, N("color")); writer.WritePropertyName(ref name, N("name"));
            writer.BeginMetaGroup(N("meta"));
            writer.WriteListOfByte(new List<byte> { 4, 5 }, N("list"));
            writer.EndMetaGroup();
            writer.Align();
            // The animation curve and the offset pass their pointers, while the null gradient and
            // the string passed as a style both give 0.
            Assert.Equal(new long[] { 0x21, 0, 0, 0x24 }, structPointers);
            var written = events.ToArray();
            // The two list bytes arrive with a zero name and show as null. Two end events follow,
            // one for the sequence and one for the meta group, and then the final align.
            Assert.Equal(new[] { "sb", "b", "c", "i16", "u16", "i32", "u32", "i64", "u64", "f", "d", "flag", "s", "bytes", "hero", "curve", "gradient", "style", "offset", "matrix", "color", "name",
                "begin meta", "sequence list 2", null, null, "end", "end", "align" }, written);

            Start(false);
            // Only the read pass lends memory, so lent and freed are reset here.
            lent.Clear();
            freed.Clear();
            Assert.Equal(new object[] { (sbyte)-3, (byte)200, 'x', (short)-300, (ushort)60000, -70000, 4000000000u, -5L << 40, ulong.MaxValue, 1.5f, 2.25, true, "héllo" },
                new object[] { reader.ReadSByte(N("sb")), reader.ReadByte(N("b")), reader.ReadChar(N("c")), reader.ReadInt16(N("i16")), reader.ReadUInt16(N("u16")), reader.ReadInt32(N("i32")),
                    reader.ReadUInt32(N("u32")), reader.ReadInt64(N("i64")), reader.ReadUInt64(N("u64")), reader.ReadSingle(N("f")), reader.ReadDouble(N("d")), reader.ReadBoolean(N("flag")), reader.ReadString(N("s")) });
            Assert.Equal(new byte[] { 1, 2, 3 }, reader.ReadArrayOfByte(N("bytes")));
            Assert.Same(hero, reader.ReadUnityEngineObject(N("hero")));
            Assert.Equal(new[] { typeof(AnimationCurve), typeof(Gradient), typeof(GUIStyle), typeof(RectOffset) },
                new object[] { reader.ReadAnimationCurve(N("curve")), reader.ReadGradient(N("gradient")), reader.ReadGUIStyle(N("style")), reader.ReadRectOffset(N("offset")) }.Select(o => o.GetType()));
            Assert.Equal(matrix, reader.ReadMatrix4x4(N("matrix")));
            Assert.Equal(new Color32 { r = 1, g = 2, b = 3, a = 4 }, reader.ReadColor32(N("color")));
            Assert.Equal(name, reader.ReadPropertyName(N("name")));
            reader.BeginMetaGroup(N("meta"));
            Assert.Equal(new List<byte> { 4, 5 }, reader.ReadListOfByte(N("list")));
            reader.EndMetaGroup();
            reader.Align();
            Assert.Equal(written, events);
            Assert.Equal(stream.Count, position);
            // One block is lent for the string and one for the byte array, and each is returned
            // through FreeTemporaryMemory in the same order.
            Assert.Equal(2, lent.Count);
            Assert.Equal(lent, freed);
        }
    }
}
