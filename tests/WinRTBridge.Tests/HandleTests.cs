/*
 * Checks the bridge's table of object handles, its system GC handles, exception reporting and the
 * cached native pointer of engine objects. A table handle keeps the block number in bits 11 to 31
 * and the slot in the low 11 bits, so one block holds 2048 objects. Each block has an array of
 * 4-byte reference counts. Sweeps by FreeHandles free an unretained handle on the second sweep,
 * while a retained handle stays until it is released explicitly. Most tests first empty the table,
 * which every bridge shares, so that counts start from zero.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;
using WinRTBridge;
using Xunit;

namespace BridgeTests
{
    public class HandleTests
    {
        [Fact]
        public void HandlesResolveAndConvertTheirObjects()
        {
            var objects = Player.Bridge.GCHandledObjects;
            var o = new GameObject();

            // -1 is the handle for null, and resolving -1 gives null.
            Assert.Same(o, Player.Object(Player.Handle(o)));
            Assert.Equal(-1, Player.Handle(null));
            Assert.Null(Player.Object(-1));

            // Each ConvertObjectTo method unboxes the object behind a handle; for the null handle
            // -1 they give the type's default value.
            Assert.True(objects.ConvertObjectToBool(Player.Handle(true)));
            Assert.Equal(42, objects.ConvertObjectToInt32(Player.Handle(42)));
            Assert.Equal(1.5f, objects.ConvertObjectToSingle(Player.Handle(1.5f)));
            Assert.Equal(2.25, objects.ConvertObjectToDouble(Player.Handle(2.25)));
            Assert.Equal("text", objects.ConvertObjectToString(Player.Handle("text")));
            // An IntPtr handle converts to its numeric value, here 0x1234.
            Assert.Equal(0x1234, objects.ConvertObjectToPointer(Player.Handle(new IntPtr(0x1234))));

            Assert.False(objects.ConvertObjectToBool(-1));
            Assert.Equal(0, objects.ConvertObjectToInt32(-1));
            Assert.Equal(0f, objects.ConvertObjectToSingle(-1));
            Assert.Equal(0.0, objects.ConvertObjectToDouble(-1));
            Assert.Null(objects.ConvertObjectToString(-1));
            Assert.Equal(0, objects.ConvertObjectToPointer(-1));
        }

        /// <summary>
        /// Reads a count straight from native memory. The handle's bits 11 to 31 pick the block's
        /// count array, and the low 11 bits pick a 4-byte entry in it. For handle 2049 (block 1,
        /// slot 1) it reads the int 4 bytes past block 1's array.
        /// </summary>
        static int ReferenceCount(long handle)
        {
            var objects = Player.Bridge.GCHandledObjects;
            return Marshal.ReadInt32(new IntPtr(objects.GetPointerToReferences((int)(handle >> 11) & 0x1FFFFF) + (handle & 0x7FF) * 4));
        }

        [Fact]
        public void SweepsFreeUnretainedHandlesOnTheirSecondFrame()
        {
            var objects = Player.Bridge.GCHandledObjects;
            // Passing false empties the table without logging, so the object counts below start
            // from zero.
            objects.FreeAllBlocks(false);
            var plain = new GameObject();
            var kept = new GameObject();

            long plainHandle = Player.Handle(plain);
            // A retained handle starts at count 2, one above a plain handle, and that extra count
            // keeps it alive through sweeps.
            long keptHandle = GCHandledObjects.ObjectToGCHandleRetain(kept);
            Assert.Equal(2, objects.AllocatedObjectCount);
            Assert.Equal(1, ReferenceCount(plainHandle));
            Assert.Equal(2, ReferenceCount(keptHandle));

            // The first sweep frees nothing: the plain handle still resolves afterwards.
            objects.FreeHandles();
            Assert.Equal(2, objects.AllocatedObjectCount);
            Assert.Same(plain, Player.Object(plainHandle));
            // The second sweep drops the plain handle's count to 0 and frees its slot.
            objects.FreeHandles();
            Assert.Equal(1, objects.AllocatedObjectCount);
            Assert.Equal(0, ReferenceCount(plainHandle));

            // Further sweeps leave the retained object alone; only FreeRetainedGCHandledObject
            // releases it and clears its count.
            objects.FreeHandles();
            objects.FreeHandles();
            Assert.Same(kept, Player.Object(keptHandle));
            GCHandledObjects.FreeRetainedGCHandledObject(keptHandle);
            Assert.Equal(0, objects.AllocatedObjectCount);
            Assert.Equal(0, ReferenceCount(keptHandle));
        }

        [Fact]
        public void AFullBlockMakesANewOneAndLeaksAreLogged()
        {
            var objects = Player.Bridge.GCHandledObjects;
            objects.FreeAllBlocks(false);
            // 2048 handles fill exactly one block, since the slot index has 11 bits.
            for (int i = 0; i < 2048; i++)
                Player.Handle(i);
            Assert.Equal(1, objects.BlockCount);

            var last = new GameObject();
            // The 2049th handle opens a second block and resolves like any other.
            long handle = Player.Handle(last);
            Assert.Equal(2, objects.BlockCount);
            Assert.Same(last, Player.Object(handle));
            objects.ValidateBlocks();

            Player.Logged.Clear();
            // Passing true also logs the objects still allocated, here all 2049, in a single
            // message.
            objects.FreeAllBlocks(true);
            Assert.Contains("There were still 2049 allocated objects.", Assert.Single(Player.Logged));
            // Once emptied, the table keeps one block rather than none.
            objects.FreeAllBlocks(false);
            Assert.Equal(1, objects.BlockCount);
            Assert.Equal(0, objects.AllocatedObjectCount);
        }

        [Fact]
        public void ValidateObjectLogsWhatNativeCodeHoldsWrong()
        {
            var objects = Player.Bridge.GCHandledObjects;
            objects.FreeAllBlocks(false);
            long handle = Player.Handle(new GameObject());
            // Block 0's count array, because the table was just emptied and the first handle lands
            // in block 0.
            long references = objects.GetPointerToReferences(0);

            Player.Logged.Clear();
            // The arguments are the handle, its block id, slot, expected count and count-array
            // pointer; when all of them match, nothing is logged.
            objects.ValidateObject(handle, 0, (int)(handle & 0x7FF), 1, references);
            Assert.Empty(Player.Logged);

            // Each of these four calls gets one argument wrong: the block id, the count, the
            // pointer moved one entry on, or bit 32 of the handle flipped. Each logs its own
            // message, in that order.
            objects.ValidateObject(handle, 1, (int)(handle & 0x7FF), 1, references);
            objects.ValidateObject(handle, 0, (int)(handle & 0x7FF), 2, references);
            objects.ValidateObject(handle, 0, (int)(handle & 0x7FF), 1, references + 4);
            objects.ValidateObject(handle ^ (1L << 32), 0, (int)(handle & 0x7FF), 1, references);
            Assert.Collection(Player.Logged,
                m => Assert.Contains("ValidateObject: blockId", m),
                m => Assert.Contains("ValidateObject: referenceCount", m),
                m => Assert.Contains("ValidateObject: ptrToReferences", m),
                m => Assert.Contains("ValidateObject: Incorrect hashcode", m));

            // A handle whose slot was freed and reused is logged when it is resolved.
            objects.FreeHandles();
            objects.FreeHandles();
            Player.Logged.Clear();
            // Resolving the stale handle does not throw; the mismatch is only logged.
            Player.Object(handle);
            Assert.Contains("Incorrect hashcode or refCount - (GCHandleToObject)", Assert.Single(Player.Logged));
        }

        [Fact]
        public void SystemHandlesHoldPinAndBridgeToTheBlockTable()
        {
            var handles = Player.Bridge.GCHandles;
            var o = new GameObject();

            // Strong and weak system handles both resolve to the live object. Releasing 0 or -1
            // does not throw, and handle 0 resolves to null.
            long strong = handles.Create(o);
            Assert.Same(o, handles.GetObject(strong));
            handles.Release(strong);
            long weak = handles.CreateWeak(o);
            Assert.Same(o, handles.GetObject(weak));
            handles.Release(weak);
            handles.Release(0);
            handles.Release(-1);
            Assert.Null(handles.GetObject(0));

            // The GC variants work with table handles: CreateGC makes a system handle for the
            // object behind a table handle, and GetObjectGC turns a system handle back into a
            // table handle.
            long fromBlock = handles.CreateGC(Player.Handle(o));
            Assert.Same(o, handles.GetObject(fromBlock));
            Assert.Same(o, Player.Object(handles.GetObjectGC(fromBlock)));
            handles.Release(fromBlock);
            long weakFromBlock = handles.CreateWeakGC(Player.Handle(o));
            Assert.Same(o, handles.GetObject(weakFromBlock));
            handles.Release(weakFromBlock);

            int[] array = { 7, 8, 9 };
            // Pinning gives the address of the first element and the length; element 1 of the int
            // array sits 4 bytes in, so reading there gives 8.
            long pin = handles.PinArray(Player.Handle(array), out long address, out int length);
            Assert.NotEqual(0, pin);
            Assert.Equal(3, length);
            Assert.Equal(8, Marshal.ReadInt32(new IntPtr(address + 4)));
            handles.Release(pin);

            // For an object that is not an array, PinArray returns 0 and sets both outputs to 0.
            Assert.Equal(0, handles.PinArray(Player.Handle(o), out address, out length));
            Assert.Equal(0, address);
            Assert.Equal(0, length);
        }

        static Exception Thrown()
        {
            try
            {
                throw new InvalidOperationException("boom");
            }
            catch (Exception ex)
            {
                return ex;
            }
        }

        [Fact]
        public void ExceptionsReachThePlayer()
        {
            var exceptions = Player.Bridge.ExceptionHandling;
            // Code 0 throws a UnityException and code 3 a plain Exception, each carrying the given
            // message.
            Assert.Equal("nope", Assert.Throws<UnityException>(() => exceptions.RaiseException(0, "nope")).Message);
            Assert.Equal("nope", Assert.Throws<Exception>(() => exceptions.RaiseException(3, "nope")).Message);

            // A thrown exception is described as its type name, a colon and its message. Its own
            // trace fills both trace fields, and "<Unknown>" stands as the file.
            var description = exceptions.GetExceptionDescription(Player.Handle(Thrown()));
            Assert.Equal("InvalidOperationException: boom", description.condition);
            Assert.Contains(nameof(Thrown), description.stacktrace);
            Assert.Equal(description.stacktrace, description.strippedStacktrace);
            Assert.Equal("<Unknown>", description.file);

            // An exception never thrown has no trace of its own: the current stack stands in.
            description = exceptions.GetExceptionDescription(Player.Handle(new ArgumentException("bad")));
            Assert.Equal("ArgumentException: bad", description.condition);
            Assert.Contains(nameof(ExceptionsReachThePlayer), description.stacktrace);

            Player.Logged.Clear();
            // A handle to something that is not an exception fails the cast. The description then
            // falls back to a fixed condition and the current stack, and the InvalidCastException
            // is logged.
            description = exceptions.GetExceptionDescription(Player.Handle("not an exception"));
            Assert.Equal("<Exception occured while getting exception description.>", description.condition);
            Assert.Contains(nameof(ExceptionsReachThePlayer), description.stacktrace);
            Assert.Contains("Type: System.InvalidCastException", Assert.Single(Player.Logged));

            var fastCall = new Exception("fast call");
            Player.Handled.Clear();
            // The handler installed on MonoBehaviour passes an exception on to the player as a
            // handle; a null exception is not passed on.
            MonoBehaviour.s_FastCallExceptionHandler(fastCall);
            MonoBehaviour.s_FastCallExceptionHandler(null);
            Assert.Same(fastCall, Player.Object(Assert.Single(Player.Handled)));
        }

        [Fact]
        public void EngineObjectsKeepTheirCachedPointer()
        {
            var tools = Player.Bridge.UnityEngineObjectTools;
            var o = new GameObject();

            // Setting the cached pointer writes the object's m_CachedPtr field, and the GC
            // variants do the same through a table handle.
            tools.ScriptingObjectSetReferenceDataCachedPtr(o, 0x100);
            Assert.Equal(new IntPtr(0x100), o.m_CachedPtr);
            Assert.Equal(0x100, tools.ScriptingObjectGetReferenceDataCachedPtr(o));

            long handle = Player.Handle(o);
            tools.ScriptingObjectSetReferenceDataCachedPtrGC(handle, 0x200);
            Assert.Equal(0x200, tools.ScriptingObjectGetReferenceDataCachedPtrGC(handle));
            Assert.Equal(new IntPtr(0x200), o.m_CachedPtr);
        }
    }
}
