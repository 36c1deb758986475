/*
 * Reflection helpers that classify types so serialization code can pick an encoding.
 */
using System;
using System.Reflection;

namespace WinRTBridge
{
    internal static class TypeExtensions
    {
        public static bool IsStruct(this Type type)
        {
            TypeInfo ti = type.GetTypeInfo();
            // Example: Vector3 gives true, while int, any enum and decimal give false.
            return ti.IsValueType && !ti.IsEnum && !ti.IsPrimitive && type != typeof(decimal);
        }

        public static bool IsGenericList(this Type type)
        {
            // Matched by name and namespace, so both the open List<> and any constructed List<T>
            // pass.
            return type.Name == "List`1" && type.Namespace == "System.Collections.Generic";
        }

        public static bool IsGenericDictionary(this Type type)
        {
            return type.Name == "Dictionary`2" && type.Namespace == "System.Collections.Generic";
        }

        public static bool IsUnityEngineObject(this Type t)
        {
            var typeinfo = typeof(UnityEngine.Object).GetTypeInfo();
            // Includes UnityEngine.Object itself as well as every subclass.
            return typeinfo.IsAssignableFrom(t.GetTypeInfo());
        }
    }
}
