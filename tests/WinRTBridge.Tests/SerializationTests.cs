/*
 * Round-trips a MonoBehaviour subclass through the bridge's serializer, using an in-memory byte
 * list in place of the native stream, and checks that Remap replaces engine-object references.
 * Write and Read copy raw bytes to and from that list with optional 4-byte alignment, while
 * WritePPtr and ReadPPtr carry engine objects as instance ids looked up in Player.EngineObjects.
 * The writer must be installed before Serialize and the reader before Deserialize, and position is
 * the read cursor, which must end at the list's length. Hero's fields cover both kinds the
 * serializer keeps and kinds the assertions show it leaves out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using UnityEngine;
using WinRTBridge;
using Xunit;

namespace BridgeTests
{
    /// <summary>
    /// Matched by its name alone, as the engine's attribute would be.
    /// </summary>
    public class SerializeField : Attribute { }

    /// <summary>
    /// Hero.skill has this type, and it is missing from the field report.
    /// </summary>
    public interface ISkill { }

    [Serializable]
    public class Stats
    {
        public int level;
        public GameObject weapon;
        public string title;
    }

    public class Hero : MonoBehaviour
    {
        public byte b;
        public int i;
        public float f;
        public double d;
        public string s;
        public bool flag;
        public Mood mood;
        public List<int> list;
        public int[] array;
        public Stats stats;
        public GameObject target;
        public Vector3 position;
        /// <summary>
        /// The private hidden, marked with the local SerializeField, is written and restored, while
        /// secret, which has no such mark, comes back as 0.
        /// </summary>
        [SerializeField] int hidden;
        int secret;
        /// <summary>
        /// None of the fields from here to skill appear in the report, and those checked come back
        /// as 0 or null on the copy.
        /// </summary>
        public static int shared;
        public readonly int fixedValue;
        [NonSerialized] public int transient;
        public double[] doubles;
        public int[,] grid;
        public Dictionary<int, int> map;
        public ISkill skill;

        public int Hidden { get { return hidden; } set { hidden = value; } }
        public int Secret { get { return secret; } set { secret = value; } }
    }

    public class SerializationTests
    {
        readonly List<byte> stream = new List<byte>();
        int position;
        string duringSerialize;

        void Write(long ptr, int size, bool align)
        {
            // The report is captured on the first write, while serialization is still running,
            // because once Serialize returns it reads as empty.
            duringSerialize = duringSerialize ?? Player.Bridge.MonoBehaviourSerialization.OutputFieldsOfLastSerializable();
            var bytes = new byte[size];
            Marshal.Copy(new IntPtr(ptr), bytes, 0, size);
            stream.AddRange(bytes);
            // With align set, zeros pad the list to a multiple of 4; for example 5 bytes grow to
            // 8.
            while (align && stream.Count % 4 != 0)
                stream.Add(0);
        }

        void Read(long ptr, int size, bool align)
        {
            Marshal.Copy(stream.ToArray(), position, new IntPtr(ptr), size);
            position += size;
            // This mirrors Write's padding by rounding the cursor up: 5 becomes (5 + 3) / 4 * 4 =
            // 8.
            if (align)
                position = (position + 3) / 4 * 4;
        }

        unsafe void WritePPtr(int instanceId)
        {
            Write((long)&instanceId, 4, false);
        }

        unsafe long ReadPPtr()
        {
            int instanceId;
            Read((long)&instanceId, 4, false);
            // Instance id 0 maps to null; any other id must belong to an object made through
            // Player.Engine, or the dictionary lookup throws.
            return Player.Handle(instanceId == 0 ? null : Player.EngineObjects[instanceId]);
        }

        [Fact]
        public void ScriptsRoundTripThroughTheNativeStream()
        {
            var serialization = Player.Bridge.MonoBehaviourSerialization;
            var weapon = Player.Engine<GameObject>();
            var target = Player.Engine<GameObject>();
            var hero = new Hero
            {
                b = 200, i = -7, f = 1.5f, d = 2.25, s = "héro", flag = true, mood = Mood.Grumpy, list = new List<int> { 3, 1, 4 }, array = new[] { 10, 20 },
                stats = new Stats { level = 9, weapon = weapon, title = "Sir" }, target = target, position = new Vector3(1, 2, 3), Hidden = 5,
                Secret = 6, transient = 7, doubles = new[] { 1.0 }, grid = new int[1, 1], map = new Dictionary<int, int>(), skill = null
            };

            serialization.SetNativeWriter(Player.Bridge.CreateSerializationWriter(Write, WritePPtr, null, null, null));
            serialization.Serialize(Player.Handle(hero));
            Assert.Equal(0, stream.Count % 4);

            var copy = new Hero();
            serialization.SetNativeReader(Player.Bridge.CreateSerializationReader(Read, ReadPPtr, null, null, null));
            serialization.Deserialize(Player.Handle(copy));
            // The reader must consume exactly the bytes the writer produced, padding included.
            Assert.Equal(stream.Count, position);
            Assert.Equal(new object[] { (byte)200, -7, 1.5f, 2.25, "héro", true, Mood.Grumpy, 9, weapon, "Sir", target, new Vector3(1, 2, 3), 5 },
                new object[] { copy.b, copy.i, copy.f, copy.d, copy.s, copy.flag, copy.mood, copy.stats.level, copy.stats.weapon, copy.stats.title, copy.target, copy.position, copy.Hidden });
            Assert.Equal(new[] { 3, 1, 4 }, copy.list);
            Assert.Equal(new[] { 10, 20 }, copy.array);
            Assert.Equal(new object[] { 0, 0, null, null, null }, new object[] { copy.Secret, copy.transient, copy.doubles, copy.grid, copy.map });

            // While it runs, the report names the type and the fields it takes, skipped ones left out.
            var lines = duringSerialize.Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal("Last serializable type was BridgeTests.Hero", lines[0]);
            // The first line names the type and the second is skipped. Every line after that ends
            // with one field name, in the order the fields were taken.
            Assert.Equal(new[] { "b", "i", "f", "d", "s", "flag", "mood", "list", "array", "stats", "target", "position", "hidden" }, lines.Skip(2).Select(l => l.Split(' ').Last()));
            Assert.Equal("", serialization.OutputFieldsOfLastSerializable());

            // A null nested object is written as a fresh one, which is put back into the field.
            var bare = new Hero();
            serialization.Serialize(Player.Handle(bare));
            Assert.NotNull(bare.stats);

            // A boxed struct handed over takes the same field pass, and its fields land in the box.
            object spot = new Vector3(4, 5, 6), spotCopy = new Vector3();
            // The stream and cursor are reset so the struct's bytes start at offset 0 for the
            // read.
            stream.Clear();
            position = 0;
            serialization.Serialize(Player.Handle(spot));
            serialization.Deserialize(Player.Handle(spotCopy));
            Assert.Equal(spot, spotCopy);
        }

        public class Armory : MonoBehaviour
        {
            public GameObject main;
            public GameObject none;
            public GameObject[] spares;
            public List<GameObject> racks;
            public Stats stats;
        }

        [Fact]
        public void RemapSwapsEngineReferencesForWhatThePlayerReturns()
        {
            var replacements = new Dictionary<int, GameObject>();
            var asked = new List<int>();
            // Each old object's instance id maps to a brand-new GameObject, which is what the
            // remapper returns for that id.
            GameObject Old()
            {
                var o = new GameObject();
                replacements[o.GetInstanceID()] = new GameObject();
                return o;
            }

            GameObject main = Old(), spare = Old(), rack = Old(), weapon = Old();
            var armory = new Armory { main = main, spares = new[] { spare, null }, racks = new List<GameObject> { rack }, stats = new Stats { weapon = weapon } };

            // Looking up an unknown id would throw, so the remapper must only be asked about ids
            // made by Old.
            Player.Bridge.MonoBehaviourSerialization.SetNativeRemapper(id => { asked.Add(id); return Player.Handle(replacements[id]); });
            Player.Bridge.MonoBehaviourSerialization.Remap(Player.Handle(armory));

            Assert.Same(replacements[main.GetInstanceID()], armory.main);
            Assert.Null(armory.none);
            Assert.Equal(new[] { replacements[spare.GetInstanceID()], null }, armory.spares);
            Assert.Same(replacements[rack.GetInstanceID()], Assert.Single(armory.racks));
            Assert.Same(replacements[weapon.GetInstanceID()], armory.stats.weapon);
            // Four asks for four live references shows that the null fields and the null array
            // entry were never passed to the remapper.
            Assert.Equal(4, asked.Count);
        }
    }
}
