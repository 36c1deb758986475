/*
 * Decides by reflection which fields of a type take part in serialization, caches that ordered
 * field list per type, and walks it to read or write each field through SerializationReader or
 * SerializationWriter. Base-class fields come before derived ones, and both directions use the
 * same cached order. The static globalAlign flag is shared state: SetGlobalAlignForArray updates
 * it for each list or array element, and ShouldAlign consults it on every aligned read. New
 * objects are built with a public parameterless constructor or a $UnityCreateInstance method
 * before their fields are filled.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Serialization;
using BridgeInterface;

namespace WinRTBridge
{
    internal static class Serialization
    {
        /// <summary>
        /// Static and shared by every read. A value set inside one list or array stays in effect
        /// for later reads until SetGlobalAlignForArray runs again.
        /// </summary>
        internal static bool globalAlign = true;
        /// <summary>
        /// Cache filled by GetFields. Each type is added once and never removed, so a field list is
        /// computed only on first use.
        /// </summary>
        internal static Dictionary<Type, List<FieldWrapper>> fieldsMap = new Dictionary<Type, List<FieldWrapper>>();

        /// <summary>
        /// Recursing into the base type before the loop puts inherited fields first. Recursion
        /// stops at null or at the listed root types, whose own fields are never gathered.
        /// </summary>
        internal static void GatherFields(List<FieldWrapper> list, Type type)
        {
            if (!ShouldSerializeType(type))
                return;

            GatherFields(list, type.GetTypeInfo().BaseType);

            foreach (FieldInfo fieldInfo in type.GetTypeInfo().DeclaredFields)
            {
                if (ShouldSerializeField(fieldInfo))
                    list.Add(new FieldWrapper(fieldInfo));
            }
        }
        internal static List<FieldWrapper> GetFields(Type type)
        {
            List<FieldWrapper> list;
            if (fieldsMap.TryGetValue(type, out list))
                return list;

            list = new List<FieldWrapper>();
            GatherFields(list, type);
            fieldsMap[type] = list;

            return list;
        }

        internal static bool ShouldSerializeType(Type type)
        {
            return type != null && type != typeof(object) && type != typeof(MonoBehaviour) && type != typeof(ScriptableObject) && type != typeof(UnityEngine.Object);
        }

        /// <summary>
        /// Resolving FieldType can throw for types that cannot be loaded. Any such exception yields
        /// a placeholder name so that error messages can still be built.
        /// </summary>
        internal static string GetFieldTypeName(this FieldInfo field)
        {
            try
            {
                return field.FieldType.FullName;
            }
            catch
            {
                return "<FieldTypeWasNotResolved>";
            }
            
        }

        /// <summary>
        /// Fields are read in GetFields order, the same order SerializeFieldsOf uses. A failure on
        /// one field is logged and the loop moves on to the next; only a failure outside the loop,
        /// such as in GetFields, ends the whole call.
        /// </summary>
        public static void DeserializeFieldsOf(object target, Type type, SerializationReader reader)
        {
            try
            {
                List<FieldWrapper> members = GetFields(type);
                foreach (FieldWrapper member in members)
                {
                    try
                    {
                        object data = reader.ReadValue(member.FieldType);
                        member.SetValue(target, data);
                    }
                    catch (System.Exception e)
                    {
                        ExceptionHandling.LogException(e, "Error while reading type " + member.GetFieldTypeName() + " for field " + member.Name + " in class " + target.GetType().FullName + "\n" + e.Message);
                    }
                }
            }
            catch (System.Exception e)
            {
                ExceptionHandling.LogException(e, "Error while deserializing type " + type.FullName);
            }
        }

        public static void SerializeFieldsOf(object target, Type type, SerializationWriter writer)
        {
            try
            {
                List<FieldWrapper> members = GetFields(type);
                foreach (FieldWrapper member in members)
                {
                    try
                    {
                        // WriteValue returns true when it cleared the struct value in place, a
                        // case handled below.
                        bool valueWasClearedInPlace = writer.WriteValue(member.FieldType, member.GetValue(target));
                        if (valueWasClearedInPlace)
                        {
                            //Serialization just cleared the struct fields
                            //for speed reasons this is done in place
                            //this means that the struct is missing now
                            //data needs to be written again
                            //so we write bogus, which actually creates unseen clutter garbage
                            //then we "Fix" the struct by writing the object back into the field
                            //then we let a second call to writer.WriteValue serialize the object and not create a clen
                            member.SetValue(target, System.Activator.CreateInstance(member.FieldType));
                            writer.WriteValue(member.FieldType, member.GetValue(target));
                        }
                    }
                    catch (System.Exception e)
                    {
                        ExceptionHandling.LogException(e, "Error while writing type " + member.GetFieldTypeName() + " for field " + member.Name + " in class " + target.GetType().FullName + "\n" + e.Message);
                    }
                }
            }
            catch (System.Exception e)
            {
                ExceptionHandling.LogException(e, null);
            }
        }

        internal static void SetGlobalAlignForArray(int index, int length, Type arrayType)
        {
            // For an element type where none of the other tests hold, a length of 3 gives false,
            // false, true, so only the last element aligns. For string, struct or class elements,
            // the flag is always true.
            globalAlign = (index == (length - 1)) || arrayType == typeof(String) || arrayType.IsStruct() || arrayType.GetTypeInfo().IsClass;
        }

        public static bool ShouldAlign(Type fieldType)
        {
            // bool, lists, arrays, structs, string and byte align only while globalAlign is true,
            // and any other type never aligns.
            return globalAlign && (fieldType == typeof(bool) || fieldType.IsGenericList() || fieldType.IsArray || fieldType.IsStruct() || fieldType == typeof(String) || fieldType == typeof(byte));
        }

        public static bool ShouldArrayFieldTypeBeSerialized(Type fieldType)
        {
            return !(fieldType == typeof(double)); // Serialization does not support double for some reason
        }

        public static bool ShouldSerializeField(FieldInfo fieldInfo)
        {
            // The attribute is matched by type name, so any attribute named SerializeField counts.
            bool hasSerializeField = fieldInfo.CustomAttributes.FirstOrDefault(c => c.AttributeType.Name == "SerializeField") != null;
            if (fieldInfo.IsStatic) return false;
            if (fieldInfo.IsInitOnly) return false;
            // Non-public fields need that attribute. Static and readonly fields are excluded even
            // when public or marked.
            if (!(fieldInfo.IsPublic || hasSerializeField)) return false;
            if (fieldInfo.Attributes.HasFlag(FieldAttributes.NotSerialized)) return false;

            if (fieldInfo.FieldType.IsArray)
            {
                // Only one-dimensional arrays qualify, and not arrays of arrays or of lists.
                // Element types must pass the type check, and double elements are rejected through
                // ShouldArrayFieldTypeBeSerialized.
                if (fieldInfo.FieldType.GetArrayRank() > 1 || fieldInfo.FieldType.GetElementType().IsArray || fieldInfo.FieldType.GetElementType().IsGenericList() || !ShouldFieldTypeBeSerialized(fieldInfo.FieldType.GetElementType()) || !ShouldArrayFieldTypeBeSerialized(fieldInfo.FieldType.GetElementType()))
                    return false;
            }
            else
            {
                // We don't support generic lists of arrays or other generic lists
                // Thus refuse to serialize such a list.
                if (fieldInfo.FieldType.IsGenericList() && (fieldInfo.FieldType.GenericTypeArguments[0].IsArray || fieldInfo.FieldType.GenericTypeArguments[0].IsGenericList() || !ShouldFieldTypeBeSerialized(fieldInfo.FieldType.GenericTypeArguments[0]) || !ShouldArrayFieldTypeBeSerialized(fieldInfo.FieldType.GenericTypeArguments[0])))
                    return false;

                // Non-array fields, lists included, go through the type check; for a list, this
                // checks its element type again.
                if (!ShouldFieldTypeBeSerialized(fieldInfo.FieldType))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Checks run in order, and the first match decides. Unity objects, AnimationCurve and
        /// string are accepted before any rejection rule, and lists are accepted when their element
        /// type passes.
        /// </summary>
        public static bool ShouldFieldTypeBeSerialized(Type fieldType)
        {
            if (fieldType.IsUnityEngineObject() || fieldType == typeof(AnimationCurve))
                return true;

            if (fieldType == typeof(String))
                return true;

            if (fieldType.IsGenericList() && !fieldType.GenericTypeArguments[0].IsArray && !fieldType.GenericTypeArguments[0].IsGenericList() && ShouldFieldTypeBeSerialized(fieldType.GenericTypeArguments[0]))
                return true;

            // These types are rejected outright. object is among them, so a field typed as object
            // is never serialized.
            if (fieldType == typeof(object) || fieldType == typeof(uint) || fieldType == typeof(ushort) || fieldType == typeof(short) || fieldType == typeof(ulong) || fieldType == typeof(long) || fieldType == typeof(System.Char) || fieldType == typeof(UnityEngine.Plane) || fieldType == typeof(UnityEngine.Touch) || fieldType == typeof(UnityEngine.RaycastHit) || fieldType == typeof(UnityEngine.Resolution) || fieldType == typeof(UnityEngine.Ray) || fieldType.IsGenericDictionary())
                return false;
            // Only serialize unity classes and types marked with [Serializable]
            if (fieldType.IsStruct() && fieldType.Namespace != "UnityEngine")
                return false;

            TypeInfo typeInfo = fieldType.GetTypeInfo();
            if (typeInfo.IsInterface)
                return false;

            string typeNamespace = String.IsNullOrEmpty(fieldType.Namespace) ? "" : fieldType.Namespace;
            // The namespace test looks for "System." with a trailing dot. A type in
            // System.Collections fails it, while a type directly in System passes and still needs
            // IsSerializable.
            bool isSerializable = typeInfo.IsSerializable && !typeNamespace.Contains("System.");
            if (typeInfo.IsClass && !isSerializable)
                return false;

            // Delegates that pass the class test above are still rejected here.
            if (typeInfo.IsSubclassOf(typeof(System.Delegate)))
                return false;

            return true;
        }

        public static object DeserializeNewObject(Type type, SerializationReader serializationReader)
        {

            object o;
            // A public parameterless constructor is preferred; otherwise
            // InstantiateScriptingObjectEx builds the instance.
            if (ObjectInstantiation.GetDefaultConstructorOf(type) != null)
            {
                o = Activator.CreateInstance(type);
            }
            else
            {
                o = InstantiateScriptingObjectEx(type);
            }
            // Fields are filled after construction, so each field that reads successfully replaces
            // whatever the constructor set.
            DeserializeFieldsOf(o, type, serializationReader);
            return o;
        }

        internal static object InstantiateScriptingObjectEx(Type type)
        {
            try
            {
                // The method is looked up among the type's own declared methods and invoked as
                // static with no arguments. SingleOrDefault throws if more than one such method
                // exists, and that exception lands in the catch.
                var method =
                    type.GetTypeInfo()
                        .DeclaredMethods.SingleOrDefault(m => m.Name == "$UnityCreateInstance");
                if (method == null)
                {
                    // Value types need no factory, so Activator builds a default instance.
                    if (type.GetTypeInfo().IsValueType)
                        return Activator.CreateInstance(type);
                    throw new Exception("$UnityCreateInstance method not found.");
                }
                return method.Invoke(null, null);
            }
            catch (Exception ex)
            {
                // Failures are logged, and a boxed -1 is returned instead of an exception being
                // thrown.
                ExceptionHandling.LogException(ex, null);
                return -1;
            }
        }
    }
}
