using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using BridgeInterface;
using UnityEngine;

namespace WinRTBridge
{
    /// <summary>
    /// Builds the tables that TypeInformation starts from.
    /// </summary>
    internal static class BootstrapHelpers
    {
        /// <summary>
        /// Id 0 stands for no type, so entry 0 of the list is null and the first type registered
        /// gets id 1.
        /// </summary>
        internal static void FillTypeMaps(out Dictionary<Type, int> typeToTypeIdMap, out List<Type> typeIdToTypeMap)
        {
            typeToTypeIdMap = new Dictionary<Type, int>();
            typeIdToTypeMap = new List<Type>();
            typeIdToTypeMap.Add(null);
        }

        /// <summary>
        /// Size and full name of each struct the bridge hands to native code by value or by
        /// address, in matching order.
        /// </summary>
        internal static void FillMarshaledTypeSizes(out int[] typesSize, out string[] typesNames)
        {
            Type[] types = new Type[]
            {
                typeof(RectWrapper), typeof(ColorWrapper), typeof(Vector2Wrapper), typeof(Vector3Wrapper), typeof(Vector4Wrapper),
                typeof(AnimatorStateInfo), typeof(AnimatorClipInfo), typeof(Matrix4x4), typeof(Color32), typeof(PropertyName)
            };

            typesSize = new int[types.Length];
            typesNames = new string[types.Length];
            for (int i = 0; i < types.Length; ++i)
            {
                typesSize[i] = Marshal.SizeOf(types[i]);
                typesNames[i] = types[i].FullName;
            }
        }
    }
}
