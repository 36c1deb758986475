/*
 * Replaces references to UnityEngine objects inside managed data with the objects a native
 * remapper picks, and walks fields recursively to find them. RemapFieldsOf visits each field of a
 * class instance. A field flagged needToRemap is swapped directly, arrays and List<T> fields go to
 * RemapArray, and any other non-null field value is walked in turn. RemapArray swaps each
 * UnityEngine.Object element, or walks each non-null class element with RemapFieldsOf. In every
 * swap the remapper turns an instance id into a handle, and GCHandledObjects.GCHandleToObject
 * turns that handle into the replacement object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Scripting;
                    
namespace WinRTBridge
{
    [Preserve]
    internal class SerializationRemapper
    {
        /// <summary>
        /// True for UnityEngine.Object itself and for every type derived from it.
        /// </summary>
        internal static bool ShouldTypeBeRemapped(Type type)
        {
            return type.IsUnityEngineObject();
        }            
            
        internal static bool ShouldFieldBeRemapped (FieldInfo fieldInfo)
        {
            return ShouldTypeBeRemapped(fieldInfo.FieldType);
        }
            
        /// <summary>
        /// listType is the element type, not the collection type. Array implements IList, so both
        /// arrays and List&lt;T&gt; are edited in place through the indexer.
        /// </summary>
        internal static void RemapArray(IList list, Type listType, BridgeInterface.SerializationRemapper_GetScriptingWrapper remapper)
        {
            if (ShouldTypeBeRemapped(listType))
            {
                for  (int i = 0; i != list.Count; i++)
                {
                    // Elements that are null, or that are not a UnityEngine.Object at run time,
                    // are left as they are.
                    var value = list[i] as UnityEngine.Object;
                    if (value != null)
                    {
                        list[i] = GCHandledObjects.GCHandleToObject(remapper(value.GetInstanceID()));
                    }
                }
            }
            else if (Serialization.ShouldSerializeType (listType) && listType.GetTypeInfo().IsClass)
            {
                // Each element's fields are walked using listType, the declared element type, not
                // the element's run-time type.
                for  (int i = 0; i < list.Count; i++)
                {
                    if (list[i] != null)
                        RemapFieldsOf(list[i], listType, remapper);
                }
            }
        }
            
        internal static void RemapFieldsOf(object target, Type type, BridgeInterface.SerializationRemapper_GetScriptingWrapper remapper)
        {
            try
            {
                var typeInfo = type.GetTypeInfo();
                // Value types return here, so a struct value reached through the last branch below
                // is not walked.
                if (!typeInfo.IsClass)
                    return;

                var fields = Serialization.GetFields(type);
                foreach (var fieldWrapper in fields)
                {
                    // Because of this inner try, a failure on one field is logged with the field,
                    // its type and the owning class, and the loop goes on to the next field.
                    try
                    {
                        if (fieldWrapper.needToRemap)
                        {
                            var value = fieldWrapper.GetValue(target) as UnityEngine.Object;
                            if (value != null)
                            {
                                fieldWrapper.SetValue(target, GCHandledObjects.GCHandleToObject(remapper(value.GetInstanceID())));
                            }
                        }
                        else if (fieldWrapper.FieldType.IsArray)
                        {
                            var list = (Array)fieldWrapper.GetValue(target);
                            if (list != null)
                            {
                                RemapArray(list, fieldWrapper.FieldType.GetElementType(), remapper);
                            }
                        }                   
                        else if (fieldWrapper.FieldType.IsGenericList())
                        {
                            var list = (IList)fieldWrapper.GetValue(target);
                            if (list != null)
                            {
                                RemapArray(list, fieldWrapper.FieldType.GenericTypeArguments[0], remapper);
                            }
                        }
                        else
                        {
                            var value = fieldWrapper.GetValue(target);
                            if (value != null)
                            {
                                RemapFieldsOf(value, fieldWrapper.FieldType, remapper);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandling.LogException(ex, "Error while remapping " + fieldWrapper.FieldType.FullName + " for field " + fieldWrapper.Name + " in class " + target.GetType().FullName);
                    }
                }
            }
            catch (Exception ex)
            {
                // This outer catch covers failures outside the loop, such as in
                // Serialization.GetFields, and logs them without context.
                ExceptionHandling.LogException(ex, null);
            }
        }
    }
}
