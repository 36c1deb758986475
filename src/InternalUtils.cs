/*
 * Reflection helpers that collect fields and find methods, walking up base types but stopping
 * before object, plus a static record of the managed thread treated as main. SetThisThreadAsMain
 * stores the current thread id, and Utils.LoadAssemblies calls it first. IsMainThread and
 * GetMainThreadId only give a meaningful answer after that call; before it, they compare against
 * or return the field's default of 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace WinRTBridge
{
    internal static class InternalUtils
    {
        /// <summary>
        /// Written by SetThisThreadAsMain and read by the other thread methods.
        /// </summary>
        static int mainThreadId;

        /// <summary>
        /// Recursion runs before the local AddRange, so the result lists the highest ancestor's
        /// fields first and this type's own fields last; object's fields are never included.
        /// </summary>
        internal static IEnumerable<FieldInfo> GetFields(this TypeInfo typeInfo, bool flattenHierarchy, bool includeStatics)
        {
            List<FieldInfo> fieldInfoList = new List<FieldInfo>();
            if (flattenHierarchy)
            {
                Type baseType = typeInfo.BaseType;
                if (baseType != null && baseType != typeof(object))
                    fieldInfoList.AddRange(GetFields(baseType.GetTypeInfo(), flattenHierarchy, includeStatics));
            }
            fieldInfoList.AddRange(typeInfo.DeclaredFields);
            // The recursive calls already drop statics, and this filter removes them from the
            // combined list.
            if (!includeStatics)
                return fieldInfoList.Where(x => !x.IsStatic);
            return fieldInfoList;
        }

        /// <summary>
        /// Returns the first declared method whose name matches and whose static flag is the
        /// opposite of instanceMethod; with searchBaseTypes set, it then looks in each base type up
        /// to, but not including, object, and returns null if nothing matches.
        /// </summary>
        internal static MethodInfo GetMethod(Type classType, string methodName, bool searchBaseTypes, bool instanceMethod, Type[] methodParamTypes)
        {
            foreach (MethodInfo method in classType.GetTypeInfo().DeclaredMethods.Where((method => method.Name == methodName && method.IsStatic == !instanceMethod)).ToArray())
            {
                // A null parameter list accepts the first name match, whatever its overloads.
                if (methodParamTypes == null)
                    return method;
                ParameterInfo[] parameters = method.GetParameters();
                if (parameters.Length == methodParamTypes.Length)
                {
                    bool parametersMatch = true;
                    // Types must be identical, with no assignability check, and the loop stops at
                    // the first mismatch.
                    for (int index = 0; index < parameters.Length && parametersMatch; ++index)
                        parametersMatch = parameters[index].ParameterType == methodParamTypes[index];
                    if (parametersMatch)
                        return method;
                }
            }
            if (searchBaseTypes)
            {
                classType = classType.GetTypeInfo().BaseType;
                if (classType != null && classType != typeof(object))
                    return GetMethod(classType, methodName, true, instanceMethod, methodParamTypes);
            }
            return null;
        }

        internal static void SetThisThreadAsMain()
        {
            mainThreadId = System.Environment.CurrentManagedThreadId;
        }

        internal static int GetMainThreadId()
        {
            return mainThreadId;
        }

        internal static bool IsMainThread()
        {
            return mainThreadId == System.Environment.CurrentManagedThreadId;
        }

        internal static string GetStackTrace()
        {
            return System.Environment.StackTrace;
        }
    }
}
