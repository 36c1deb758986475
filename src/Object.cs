/*
 * Creates managed arrays and objects from numeric type ids and hands them out as 64-bit GC handles
 * through GCHandledObjects. Arrays are wrapped in ScriptingPinnedArray, which pins blittable
 * element storage so that Ptr can expose its address. Enum arrays are first converted to an int
 * copy. Element access through GetValue and SetValue always goes to the original array.
 */
using System;
using System.Linq;
using BridgeInterface;
using System.Reflection;
using UnityEngine;



namespace WinRTBridge
{
    public sealed class ObjectInstantiation : IObjectInstantiation
    {
        public long CreateArray(int typeId, int size)
        {
            // Array.CreateInstance throws ArgumentOutOfRangeException for a negative size, and the
            // exception propagates to the caller.
            return GCHandledObjects.ObjectToGCHandle(
                new ScriptingPinnedArray(Array.CreateInstance(TypeInformation.GetTypeFromTypeId(typeId), size)));
        }

        public long CreateArray2D(int typeId, int size1, int size2)
        {
            return GCHandledObjects.ObjectToGCHandle(
                new ScriptingPinnedArray(Array.CreateInstance(TypeInformation.GetTypeFromTypeId(typeId), size1, size2)));
        }

        public long CreateArray3D(int typeId, int size1, int size2, int size3)
        {
            return GCHandledObjects.ObjectToGCHandle(
                new ScriptingPinnedArray(Array.CreateInstance(TypeInformation.GetTypeFromTypeId(typeId), size1, size2, size3)));
        }

        public static long CreateObjectFromTypeId(int typeId, out long exception)
        {
            Type type = TypeInformation.GetTypeFromTypeId(typeId);
            object obj;
            try
            {
                obj = Activator.CreateInstance(type);
                // A value of -1 signals success. On failure, exception holds a GC handle to the
                // caught exception, and the returned handle is built from null.
                exception = -1;
            }
            catch (Exception ex)
            {
                obj = null;
                exception = GCHandledObjects.ObjectToGCHandle(ex);
            }
            return GCHandledObjects.ObjectToGCHandle(obj);
        }

        internal static ConstructorInfo GetDefaultConstructorOf(Type type)
        {
            // Only a public, non-static, parameterless constructor counts, and a type can declare
            // at most one of those, so SingleOrDefault returns it or null.
            return type.GetTypeInfo()
                .DeclaredConstructors
                .SingleOrDefault(c => !c.IsStatic && c.IsPublic && c.GetParameters().Length == 0);
        }
    }

    public sealed class ScriptingPinnedArray : IScriptingPinnedArray
    {
        Array originalArray;
        Array array;
        private System.Runtime.InteropServices.GCHandle handle;

        public ScriptingPinnedArray(object target)
        {
            originalArray = array = target as Array;
            if (originalArray != null)
            {
                // If the target array was an array of ENUMS, then create a copy that casts the elements
                // to integers.
                if (TypeInformation.IsArrayOfEnumElements(originalArray.GetType()))
                {
                    // Cast<int> unboxes each element, which succeeds for enums whose underlying
                    // type is int. After this line, array and originalArray are separate arrays.
                    array = originalArray.Cast<int>().ToArray();
                }
                //If the dynamically created copy of the array is an array of elements that are blittable,
                //then we can pin these elements.
                if (TypeInformation.IsArrayOfBlittableElements(array.GetType()))
                    handle = System.Runtime.InteropServices.GCHandle.Alloc(array,
                        System.Runtime.InteropServices.GCHandleType.Pinned);
            }
        }

        /// <summary>
        /// The finalizer releases the pin; until then, the pinned array can neither move nor be
        /// collected.
        /// </summary>
        ~ScriptingPinnedArray()
        {
            if (handle.IsAllocated)
                handle.Free();
        }

        public long Ptr
        {
            get
            {
                // Returns 0 for a null or empty array, or when the elements were not blittable and
                // so were never pinned.
                if (array==null || array.Length <= 0 || !handle.IsAllocated)
                    return 0;

                return handle.AddrOfPinnedObject().ToInt64();
            }
        }

        public void SetValue(int index, object value)
        {
            originalArray.SetValue(value, index);
        }

        public object GetValue(int index)
        {
            return originalArray.GetValue(index);
        }
        /// <summary>
        /// Reports the length of originalArray, which for enum arrays equals the length of the int
        /// copy.
        /// </summary>
        public int Length
        {
            get
            {
                if (originalArray == null)
                    return 0;
                return originalArray.Length;
            }
        }

        public object ArrayObject
        {
            get
            {
                return originalArray;
            }
        }
    }
}
