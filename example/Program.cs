/*
 * Sends one Player object through the bridge's MonoBehaviour serializer and back. Main gets the
 * bridge, sets up its exception callbacks, loads this program's own assembly, and registers array
 * types for blittable and enum elements. Serialize is handed a writer whose Write callback appends
 * each block of bytes from native memory to the shared stream list. Deserialize is then handed a
 * reader whose Read callback copies bytes from that list, starting at readPosition, into a fresh
 * Player. The write pass has to run first, because Read copies out of the list that Write filled,
 * and both passes share the static stream and cursor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using BridgeInterface;
using UnityEngine;
using WinRTBridge;

namespace Example
{
    public enum Mood { Calm, Cheerful, Grumpy }

    /// <summary>
    /// A small script class, as a game would have one.
    /// </summary>
    public class Player : MonoBehaviour
    {
        public int score;
        public float speed;
        public string playerName;
        public bool alive;
        public Mood mood;
        public List<int> inventory;
        public int[] checkpoints;

        /// <summary>
        /// Joins both collections with commas so the Before and After lines can be compared field
        /// by field.
        /// </summary>
        public override string ToString()
        {
            return string.Format("score={0} speed={1} playerName={2} alive={3} mood={4} inventory=[{5}] checkpoints=[{6}]",
                score, speed, playerName, alive, mood, string.Join(",", inventory), string.Join(",", checkpoints));
        }
    }

    /// <summary>
    /// Plays the native player's part: loads the bridge, registers the array types, and sends a
    /// script object through the bridge's serializer and back. The lambdas stand for the player's
    /// native functions.
    /// </summary>
    static class Program
    {
        static readonly List<byte> stream = new List<byte>();
        static int readPosition;

        /// <summary>
        /// Copies size bytes from the native address onto the end of the stream. With align set, it
        /// pads with zeros until the length is a multiple of four: 5 bytes written to an empty
        /// stream leave a length of 8.
        /// </summary>
        static void Write(long ptr, int size, bool align)
        {
            byte[] bytes = new byte[size];
            Marshal.Copy(new IntPtr(ptr), bytes, 0, size);
            stream.AddRange(bytes);
            while (align && stream.Count % 4 != 0)
                stream.Add(0);
        }

        /// <summary>
        /// Copies size bytes from the stream, starting at readPosition, to the native address, then
        /// advances the cursor. Align rounds the cursor up the same way Write pads: 5 becomes
        /// (5+3)/4*4 = 8. Reading past the end makes Marshal.Copy throw.
        /// </summary>
        static void Read(long ptr, int size, bool align)
        {
            Marshal.Copy(stream.ToArray(), readPosition, new IntPtr(ptr), size);
            readPosition += size;
            if (align)
                readPosition = (readPosition + 3) / 4 * 4;
        }

        /// <summary>
        /// Turns each element type into the id of its rank-1 array type. It then hands the address
        /// of the id array, together with the count, to one of the two registration calls; the
        /// enums flag picks which one.
        /// </summary>
        static unsafe void SetArrayTypes(IBridge bridge, bool enums, params Type[] elementTypes)
        {
            int[] arrayTypeIds = Array.ConvertAll(elementTypes, t => bridge.TypeInformation.MakeArrayType(TypeInformation.GetTypeIdFromType(t), 1));
            // Pinning keeps the array from moving while its address is passed on as a plain long.
            fixed (int* ids = arrayTypeIds)
            {
                if (enums)
                    bridge.TypeInformation.SetArrayTypesOfEnumElements((long)ids, arrayTypeIds.Length);
                else
                    bridge.TypeInformation.SetArrayTypesOfBlittableElements((long)ids, arrayTypeIds.Length);
            }
        }

        static void Main()
        {
            IBridge bridge = WinRTBridge.WinRTBridge.GetInstance();
            bridge.ExceptionHandling.Initialize(
                exception => Console.WriteLine("Exception raised, handle " + exception),
                (exception, message) => Console.WriteLine("Exception logged: " + message));

            // Only the file name is passed, not the full path.
            string assemblyFile = Path.GetFileName(typeof(Program).Assembly.Location);
            long metadata = bridge.Utils.LoadAssemblies(assemblyFile);
            Console.WriteLine("LoadAssemblies(" + assemblyFile + ") returned 0x" + metadata.ToString("x"));
            // The code treats a zero result as failure, prints the bridge's error text and stops.
            if (metadata == 0)
            {
                Console.WriteLine(bridge.Utils.LoadAssembliesError);
                return;
            }

            SetArrayTypes(bridge, false, typeof(byte), typeof(int), typeof(float), typeof(double), typeof(Vector3));
            SetArrayTypes(bridge, true, typeof(Mood));

            var player = new Player { score = 1200, speed = 4.5f, playerName = "Ada", alive = true, mood = Mood.Cheerful, inventory = new List<int> { 3, 1, 4 }, checkpoints = new[] { 10, 20 } };
            Console.WriteLine("Before: " + player);

            // The script holds no engine references, GUI styles, rect offsets or curves, so those
            // callbacks are never called.
            bridge.MonoBehaviourSerialization.SetNativeWriter(bridge.CreateSerializationWriter(Write, null, null, null, null));
            bridge.MonoBehaviourSerialization.Serialize(GCHandledObjects.ObjectToGCHandle(player));
            Console.WriteLine("Bytes:  " + BitConverter.ToString(stream.ToArray()));

            // The copy starts with default fields, so the After line shows only what the read pass
            // restored.
            var copy = new Player();
            // The reader is installed after all writes are done, and readPosition is still 0 here,
            // so reading starts at the first byte written.
            bridge.MonoBehaviourSerialization.SetNativeReader(bridge.CreateSerializationReader(Read, null, null, null, null));
            bridge.MonoBehaviourSerialization.Deserialize(GCHandledObjects.ObjectToGCHandle(copy));
            Console.WriteLine("After:  " + copy);
        }
    }
}
