using System;
using System.Collections.Generic;
using BridgeInterface;
using UnityEngine;
using WinRTBridge;
using Xunit;

// The bridge's tables are process-wide, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BridgeTests
{
    public enum Mood { Calm, Cheerful, Grumpy }

    /// <summary>
    /// Plays the native player's part for the tests: gets the bridge, hands it an exception
    /// handler and logger that record what they get, loads the assemblies and registers the array
    /// types, as the player does before it touches anything else.
    /// </summary>
    static class Player
    {
        public static readonly IBridge Bridge = WinRTBridge.WinRTBridge.GetInstance();
        public static readonly List<long> Handled = new List<long>();
        public static readonly List<string> Logged = new List<string>();

        static Player()
        {
            Bridge.ExceptionHandling.Initialize(Handled.Add, (exception, message) => Logged.Add(message));
            Bridge.Utils.LoadAssemblies("WinRTBridge.Tests.dll");
            SetArrayTypes(false, typeof(byte), typeof(int), typeof(float), typeof(double), typeof(Vector3), typeof(IntPtr));
            SetArrayTypes(true, typeof(Mood));
        }

        static unsafe void SetArrayTypes(bool enums, params Type[] elementTypes)
        {
            int[] ids = Array.ConvertAll(elementTypes, t => Bridge.TypeInformation.MakeArrayType(TypeId(t), 1));
            fixed (int* p = ids)
            {
                if (enums)
                    Bridge.TypeInformation.SetArrayTypesOfEnumElements((long)p, ids.Length);
                else
                    Bridge.TypeInformation.SetArrayTypesOfBlittableElements((long)p, ids.Length);
            }
        }

        public static long Handle(object o)
        {
            return GCHandledObjects.ObjectToGCHandle(o);
        }

        public static object Object(long handle)
        {
            return GCHandledObjects.GCHandleToObject(handle);
        }

        /// <summary>
        /// The array behind a handle to a ScriptingPinnedArray.
        /// </summary>
        public static object ArrayOf(long handle)
        {
            return GCHandledObjects.GCHandleToPinnedArrayObject(handle);
        }

        public static int TypeId(Type type)
        {
            return TypeInformation.GetTypeIdFromType(type);
        }

        /// <summary>
        /// The engine objects the player knows by instance id.
        /// </summary>
        public static readonly Dictionary<int, UnityEngine.Object> EngineObjects = new Dictionary<int, UnityEngine.Object>();

        public static T Engine<T>() where T : UnityEngine.Object, new()
        {
            var o = new T();
            EngineObjects[o.GetInstanceID()] = o;
            return o;
        }

        /// <summary>
        /// A matrix whose sixteen floats, in memory order, are 0 to 15.
        /// </summary>
        public static unsafe Matrix4x4 CountingMatrix()
        {
            var matrix = new Matrix4x4();
            float* cells = (float*)&matrix;
            for (int i = 0; i < 16; i++)
                cells[i] = i;
            return matrix;
        }
    }
}
