using System;
using System.Reflection;
using UnityEngine.Scripting;
using System.Runtime.InteropServices;
using System.Text;

namespace WinRTBridge
{
    [Preserve]
    internal class TypeInformationGatherer
    {
        // If Type is nested class, then all the declaring class need to appear too.
        // Example `UnityScript.Repl.ReplRuntime+AutoCompletionResult[]
        static string GetTypeName(Type type)
        {
            var typeInfo = type.GetTypeInfo();
            if (type.IsArray)
                return GetTypeName(type.GetElementType()) + "[" + new string(',', type.GetArrayRank() - 1) + "]";

            string name = type.Name;

            if (typeInfo.IsNested)
            {
                // Nested types get their declaring types prefixed with '+', recursively.
                name = GetTypeName(typeInfo.DeclaringType) + "+" + name;
            }

            if (!typeInfo.IsGenericType || typeInfo.IsGenericTypeDefinition)
                return name;

            name += "[";
            foreach (Type parameter in typeInfo.GenericTypeArguments)
            {
                // A comma is added before every generic argument except the first.
                if (name[name.Length - 1] != '[')
                    name += ",";

                string namespaceName = parameter.Namespace;

                if (!String.IsNullOrEmpty(parameter.Namespace))
                    namespaceName += ".";

                namespaceName += GetTypeName(parameter);

                name += namespaceName;
            }
            return name + "]";
        }

        static unsafe void AllocAndCopyString(string source, IntPtr* target)
        {
            if (string.IsNullOrEmpty(source))
            {
                *target = IntPtr.Zero;
                return;
            }

            byte[] bytes = UTF8Encoding.UTF8.GetBytes(source);
            *target = Marshal.AllocCoTaskMem(bytes.Length + 1);
            Marshal.Copy(bytes, 0, *target, bytes.Length);
            Marshal.WriteByte(*target + bytes.Length, 0);
        }

        static unsafe void StorePtr(void** target, void* value)
        {
            *target = value;
        }

        /// <summary>
        /// Fills the player's record at typeInformation, five pointer-sized slots in order: name,
        /// namespace and assembly name (UTF-8 copies the player frees with FreeCoTaskMem), then the
        /// ids of the base type and of the array element type, 0 for none.
        /// </summary>
        internal static unsafe void GatherTypeInfo(int typeId, IntPtr typeInformation)
        {
            Type type = TypeInformation.GetTypeFromTypeId(typeId);
            var typeInfo = type.GetTypeInfo();
            IntPtr* slots = (IntPtr*)typeInformation;

            AllocAndCopyString(GetTypeName(type), &slots[0]);
            AllocAndCopyString(type.Namespace, &slots[1]);
            AllocAndCopyString(typeInfo.Assembly.GetName().Name, &slots[2]);
            StorePtr((void**)&slots[3], (void*)TypeInformation.GetTypeIdFromType(typeInfo.BaseType));
            StorePtr((void**)&slots[4], (void*)TypeInformation.GetTypeIdFromType(type.IsArray ? type.GetElementType() : null));
        }
    }
}
