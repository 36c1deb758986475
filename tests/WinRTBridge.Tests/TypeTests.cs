/*
 * Acts as the native caller of the bridge's type and array services: a function table filled by
 * InitializeFunctionTable is called through unmanaged function pointers, while TypeInformation,
 * ObjectInstantiation and ArrayTools are called directly. Objects cross as long handles made by
 * Player.Handle and turned back by Player.Object, and types cross as int ids from Player.TypeId,
 * so every check round-trips through those two mappings. The type records read back through Record
 * hold strings that the test frees itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using BridgeInterface;
using UnityEngine;
using WinRTBridge;
using Xunit;

namespace BridgeTests
{
    /// <summary>
    /// A nested generic type, used to check how the bridge names a nested type whose type argument
    /// is itself generic.
    /// </summary>
    public class Outer
    {
        public class Inner<T> { }
    }

    public class TypeTests
    {
        /// <summary>
        /// Its constructor always throws, so creating it through the table exercises the failure
        /// path of slot 27.
        /// </summary>
        class Failing
        {
            public Failing()
            {
                throw new InvalidOperationException("no");
            }
        }

        /// <summary>
        /// Used only by TypesGetIdsAndArrayTypes, where their ids are expected to be handed out in
        /// call order.
        /// </summary>
        class FirstNewType { }
        class SecondNewType { }

        /// <summary>
        /// Decodes the five-slot record filled by slot 26: three UTF-8 strings (name, namespace,
        /// assembly) and two type ids (base type and element type). The three strings are freed
        /// here, so each call consumes the record and the same buffer can be reused by the next
        /// gather.
        /// </summary>
        static unsafe object[] Record(IntPtr* record)
        {
            var values = new object[] { Marshal.PtrToStringUTF8(record[0]), Marshal.PtrToStringUTF8(record[1]), Marshal.PtrToStringUTF8(record[2]), (long)record[3], (long)record[4] };
            for (int i = 0; i < 3; i++)
                Marshal.FreeCoTaskMem(record[i]);
            return values;
        }

        [Fact]
        public unsafe void FunctionTableSlotsReachTheBridge()
        {
            // One slot more than the bridge fills. The value planted in slot 42 must survive,
            // which shows the bridge writes slots 0 to 41 only, and none of those may be left
            // zero.
            IntPtr* table = stackalloc IntPtr[43];
            table[42] = new IntPtr(0x5A);
            Player.Bridge.MethodTools.InitializeFunctionTable((long)table);
            Assert.DoesNotContain(IntPtr.Zero, Enumerable.Range(0, 42).Select(i => table[i]));
            Assert.Equal(new IntPtr(0x5A), table[42]);

            // Slot 23 turns an id into a handle to the Type, slot 24 gives the id of an object's
            // runtime type, and slot 25 gives the id of a Type held in a handle. Slot 28 reports
            // the unmanaged size, which is 12 for Vector3's three floats.
            int vector = Player.TypeId(typeof(Vector3));
            Assert.Same(typeof(Vector3), Player.Object(((delegate* unmanaged<int, long>)table[23])(vector)));
            Assert.Equal(vector, ((delegate* unmanaged<long, int>)table[24])(Player.Handle(new Vector3())));
            Assert.Equal(vector, ((delegate* unmanaged<long, int>)table[25])(Player.Handle(typeof(Vector3))));
            Assert.Equal(12, ((delegate* unmanaged<int, int>)table[28])(vector));
            Assert.Equal(0, ((delegate* unmanaged<int>)table[30])());

            var gather = (delegate* unmanaged<int, IntPtr, void>)table[26];
            IntPtr* record = stackalloc IntPtr[5];
            // The nested type's name carries its outer type and full generic argument, and the
            // namespace comes from the outer type. Its base is object, and because it is not an
            // array its element id is 0.
            gather(Player.TypeId(typeof(Outer.Inner<List<int>>)), (IntPtr)record);
            Assert.Equal(new object[] { "Outer+Inner`1[System.Collections.Generic.List`1[System.Int32]]", "BridgeTests", "WinRTBridge.Tests", (long)Player.TypeId(typeof(object)), 0L }, Record(record));
            // For an array, the name is the element's short name plus [], the namespace and
            // assembly are those of List<T>, the base is System.Array and the element slot holds
            // List<Mood>'s id.
            gather(Player.TypeId(typeof(List<Mood>[])), (IntPtr)record);
            Assert.Equal(new object[] { "List`1[BridgeTests.Mood][]", "System.Collections.Generic", "System.Private.CoreLib", (long)Player.TypeId(typeof(Array)), (long)Player.TypeId(typeof(List<Mood>)) }, Record(record));
            // object has no base, so both id slots are 0.
            gather(Player.TypeId(typeof(object)), (IntPtr)record);
            Assert.Equal(new object[] { "Object", "System", "System.Private.CoreLib", 0L, 0L }, Record(record));

            // Slot 27 instantiates a type by id and writes -1 to the out slot on success. On
            // failure it returns -1 and stores a handle to an exception whose inner exception is
            // the one the constructor threw.
            var create = (delegate* unmanaged<int, long*, long>)table[27];
            long exception;
            Assert.IsType<GameObject>(Player.Object(create(Player.TypeId(typeof(GameObject)), &exception)));
            Assert.Equal(-1, exception);
            Assert.Equal(-1, create(Player.TypeId(typeof(Failing)), &exception));
            Assert.Equal("no", ((Exception)Player.Object(exception)).InnerException.Message);

            // Slot 29 replaces the list's whole content with the first count handles from the
            // array: five items shrink to two, then grow to three.
            var fill = (delegate* unmanaged<long, long*, int, void>)table[29];
            var list = new List<object> { 1, 2, 3, 4, 5 };
            long* items = stackalloc long[] { Player.Handle("a"), Player.Handle("b"), Player.Handle("c") };
            fill(Player.Handle(list), items, 2);
            Assert.Equal(new object[] { "a", "b" }, list);
            fill(Player.Handle(list), items, 3);
            Assert.Equal(new object[] { "a", "b", "c" }, list);

            // The order must match slots 31 to 40, since slot 31 + i builds an exception of
            // kinds[i] from a UTF-8 message.
            Type[] kinds =
            {
                typeof(ArgumentException), typeof(ArgumentNullException), typeof(Exception), typeof(IndexOutOfRangeException), typeof(InvalidOperationException),
                typeof(NotImplementedException), typeof(NullReferenceException), typeof(InvalidCastException), typeof(SecurityException), typeof(UnityException)
            };
            IntPtr message = Marshal.StringToCoTaskMemUTF8("made");
            long[] made = Enumerable.Range(0, 10).Select(i => ((delegate* unmanaged<IntPtr, long>)table[31 + i])(message)).ToArray();
            // The message can be freed once the calls return; the checks below find its text
            // inside each exception's message.
            Marshal.FreeCoTaskMem(message);
            // The handles are retained: sweeps leave them to the player.
            Player.Bridge.GCHandledObjects.FreeHandles();
            Player.Bridge.GCHandledObjects.FreeHandles();
            for (int i = 0; i < 10; i++)
            {
                var ex = (Exception)Player.Object(made[i]);
                Assert.IsType(kinds[i], ex);
                Assert.Contains("made", ex.Message);
                // Retained handles are released one by one.
                GCHandledObjects.FreeRetainedGCHandledObject(made[i]);
            }

            // Slot 41 writes the id of each Type in a handled array into an int buffer, with 0 for
            // a null entry.
            int* ids = stackalloc int[3];
            ((delegate* unmanaged<long, int*, void>)table[41])(GCHandledObjects.ArrayToGCHandle(new[] { typeof(int), typeof(string), null }), ids);
            Assert.Equal(new[] { Player.TypeId(typeof(int)), Player.TypeId(typeof(string)), 0 }, new[] { ids[0], ids[1], ids[2] });
        }

        [Fact]
        public void TypesGetIdsAndArrayTypes()
        {
            var info = Player.Bridge.TypeInformation;
            // Id 0 stands for null in both directions.
            Assert.Equal(0, Player.TypeId(null));
            Assert.Null(TypeInformation.GetTypeFromTypeId(0));

            // Ids are handed out one after another on first sight and stay fixed for a type
            // already seen. The second new type therefore gets first + 1, and asking again for the
            // first type returns first.
            int first = Player.TypeId(typeof(FirstNewType));
            Assert.Equal(first + 1, Player.TypeId(typeof(SecondNewType)));
            Assert.Equal(first, Player.TypeId(typeof(FirstNewType)));
            Assert.Same(typeof(FirstNewType), TypeInformation.GetTypeFromTypeId(first));

            // MakeArrayType takes an element id and a rank: rank 1 yields the vector type int[]
            // and rank 2 yields int[,].
            Assert.Same(typeof(int[]), TypeInformation.GetTypeFromTypeId(info.MakeArrayType(Player.TypeId(typeof(int)), 1)));
            Assert.Same(typeof(int[,]), TypeInformation.GetTypeFromTypeId(info.MakeArrayType(Player.TypeId(typeof(int)), 2)));

            int[] array = { 1, 2 };
            // Both casts wrap the same array in a pinned wrapper and return it by handle. A -1
            // handle comes back unchanged as -1.
            Assert.Same(array, ((IScriptingPinnedArray)Player.Object(info.CastObjectToArray(Player.Handle(array)))).ArrayObject);
            Assert.Same(array, ((IScriptingPinnedArray)Player.Object(info.CastScriptingObjectToScriptingArray(Player.Handle(array)))).ArrayObject);
            Assert.Equal(-1, info.CastObjectToArray(-1));

            // Names and sizes come back as handles to parallel arrays, so index i of one matches
            // index i of the other. For example, Vector3Wrapper is 12 bytes (three floats),
            // Matrix4x4 is 64 (sixteen floats) and Color32 is 4 (four bytes).
            info.GetMarshaledTypeSizesAndNames(out long sizes, out long names);
            Assert.Equal(new[]
            {
                "BridgeInterface.RectWrapper", "BridgeInterface.ColorWrapper", "BridgeInterface.Vector2Wrapper", "BridgeInterface.Vector3Wrapper", "BridgeInterface.Vector4Wrapper",
                "UnityEngine.AnimatorStateInfo", "UnityEngine.AnimatorClipInfo", "UnityEngine.Matrix4x4", "UnityEngine.Color32", "UnityEngine.PropertyName"
            }, Player.ArrayOf(names));
            Assert.Equal(new[] { 16, 16, 8, 12, 16, 8, 8, 64, 4, 4 }, Player.ArrayOf(sizes));
        }

        /// <summary>
        /// Unwraps the handle returned by the creation and cast calls.
        /// </summary>
        static IScriptingPinnedArray Pinned(long handle)
        {
            return (IScriptingPinnedArray)Player.Object(handle);
        }

        [Fact]
        public void ArraysAreCreatedAndPinnedForNativeCode()
        {
            var create = Player.Bridge.ObjectInstantiation;
            int intId = Player.TypeId(typeof(int));

            // Int elements are four bytes apart, so index 1 sits at Ptr + 4. An empty array gets
            // no address, so its Ptr is 0.
            var ints = Pinned(create.CreateArray(intId, 3));
            Assert.IsType<int[]>(ints.ArrayObject);
            ints.SetValue(1, 42);
            Assert.Equal(42, Marshal.ReadInt32(new IntPtr(ints.Ptr + 4)));
            Assert.Equal(0, Pinned(create.CreateArray(intId, 0)).Ptr);

            // The 2D and 3D calls take one length per dimension, so 2 × 3 × 4 gives 24 elements.
            var grid = (int[,])Pinned(create.CreateArray2D(intId, 2, 3)).ArrayObject;
            Assert.Equal(new[] { 2, 3 }, new[] { grid.GetLength(0), grid.GetLength(1) });
            var cube = (int[,,])Pinned(create.CreateArray3D(intId, 2, 3, 4)).ArrayObject;
            Assert.Equal(24, cube.Length);

            // Not blittable: native code gets no address and goes through GetValue and SetValue.
            Assert.Equal(0, Pinned(create.CreateArray(Player.TypeId(typeof(string)), 2)).Ptr);

            // An enum array is seen by native code as a copy of its values as ints.
            var moods = Pinned(create.CreateArray(Player.TypeId(typeof(Mood)), 2));
            // SetValue updates the managed array but not the int copy, so native memory still
            // reads 0 at index 0.
            moods.SetValue(0, Mood.Grumpy);
            Assert.Equal(Mood.Grumpy, moods.GetValue(0));
            Assert.Equal(0, Marshal.ReadInt32(new IntPtr(moods.Ptr)));
            var cheerful = new[] { Mood.Cheerful, Mood.Grumpy };
            // Casting an existing enum array yields the int copy, here 1 and 2 for Cheerful and
            // Grumpy. Writing into that copy leaves the managed array as it was.
            var copy = Pinned(Player.Bridge.TypeInformation.CastObjectToArray(Player.Handle(cheerful)));
            Assert.Equal(new[] { 1, 2 }, new[] { Marshal.ReadInt32(new IntPtr(copy.Ptr)), Marshal.ReadInt32(new IntPtr(copy.Ptr + 4)) });
            Marshal.WriteInt32(new IntPtr(copy.Ptr), 0);
            Assert.Equal(Mood.Cheerful, cheerful[0]);
        }

        [Fact]
        public void ArrayElementsAreSetAndReadThroughHandles()
        {
            var arrays = Player.Bridge.ArrayTools;
            var create = Player.Bridge.ObjectInstantiation;
            var o = new GameObject();

            // Object arrays store and return handles, and the -1 handle round-trips as -1.
            long objects = create.CreateArray(Player.TypeId(typeof(object)), 2);
            arrays.SetArrayValue(objects, 0, Player.Handle(o));
            Assert.Same(o, Player.Object(arrays.GetArrayValue(objects, 0)));
            arrays.SetArrayValue(objects, 0, -1);
            Assert.Equal(-1, arrays.GetArrayValue(objects, 0));

            long strings = create.CreateArray(Player.TypeId(typeof(string)), 2);
            // String elements cross as managed strings, and an element never set reads back as
            // null.
            arrays.SetArrayStringValue(strings, 1, "b");
            Assert.Equal(new[] { null, "b" }, new[] { arrays.GetArrayStringValue(strings, 0), arrays.GetArrayStringValue(strings, 1) });

            long types = create.CreateArray(Player.TypeId(typeof(Type)), 1);
            // Type elements are set and read by type id.
            arrays.SetArrayTypeValue(types, 0, Player.TypeId(typeof(Vector3)));
            Assert.Equal(Player.TypeId(typeof(Vector3)), arrays.GetArrayTypeValue(types, 0));

            // IntPtr elements sit IntPtr.Size bytes apart from the element pointer, so index 1 is
            // read at that offset.
            long pointers = create.CreateArray(Player.TypeId(typeof(IntPtr)), 2);
            arrays.SetArrayIntPtrValue(pointers, 1, 0x99);
            Assert.Equal(0x99, arrays.GetArrayIntPtrValue(pointers, 1));
            Assert.Equal(2, arrays.GetArrayLength(pointers));
            Assert.IsType<IntPtr[]>(arrays.GetArrayObject(pointers));
            Assert.Equal(new IntPtr(0x99), Marshal.ReadIntPtr(new IntPtr(arrays.GetArrayPointerToElement(pointers) + IntPtr.Size)));

            // Builds a managed array from a native-side object array, keeping the same length and
            // the same objects.
            var fromNative = Player.Bridge.CreateArrayFromNativeArray(new object[] { "x", o });
            Assert.Equal(2, fromNative.Length);
            Assert.Same(o, fromNative.GetValue(1));
        }
    }
}
