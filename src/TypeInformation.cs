/*
 * Keeps a two-way registry between Types and integer type ids shared with native code, plus
 * helpers that pass types, arrays and objects across as GC handles. The static constructor fills
 * both maps from BootstrapHelpers before any member runs. Later lookups append unknown types, so
 * ids stay indexes into typeIdToTypeMap. The sets of array types with blittable or enum elements
 * start unset and are filled only by their two setters.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.Scripting;
using UnityEngineInternal;
using System.Linq;

namespace WinRTBridge
{
    [Preserve]
    public sealed class TypeInformation : BridgeInterface.ITypeInformation
    {
        /// <summary>
        /// The two maps must stay in step: a type's id is its index in typeIdToTypeMap.
        /// </summary>
        private static Dictionary<Type, int> typeToTypeIdMap;
        private static List<Type> typeIdToTypeMap;

        private static HashSet<Type> arrayTypesOfBlittableElements;
        private static HashSet<Type> arrayTypesOfEnumElements;

        static TypeInformation()
        {
            BootstrapHelpers.FillTypeMaps(out typeToTypeIdMap, out typeIdToTypeMap);
        }

        public long CastScriptingObjectToScriptingArray(long objectWrapper)
        {
            // There is no null check here, unlike in CastObjectToArray.
            return GCHandledObjects.ObjectToGCHandle(new ScriptingPinnedArray(GCHandledObjects.GCHandleToObject(objectWrapper)));
        }

        public int MakeArrayType(int typeId, int rank)
        {
            Type typeOfElements = GetTypeFromTypeId(typeId);
            Type arrayType;
            // MakeArrayType() gives the vector type T[], while MakeArrayType(1) would give the
            // distinct rank-1 type T[*], so rank 1 is handled separately.
            if (rank == 1)
                arrayType = typeOfElements.MakeArrayType();
            else
                arrayType = typeOfElements.MakeArrayType(rank);

            return GetTypeIdFromType(arrayType);
        }

        public long CastObjectToArray(long objectHandle)
        {
            var instance = GCHandledObjects.GCHandleToObject(objectHandle);
            return GCHandledObjects.ObjectToGCHandle(instance != null ? new ScriptingPinnedArray(instance) : null);
        }

        static public int GetObjectTypeIdFromObjectHandle(long objectHandle)
        {
            // Throws NullReferenceException if the handle resolves to null.
            return GetTypeIdFromType(GCHandledObjects.GCHandleToObject(objectHandle).GetType());
        }

        static public int GetTypeIdFromSystemTypeObjectHandle(long objectHandle)
        {
            return GetTypeIdFromType((Type)GCHandledObjects.GCHandleToObject(objectHandle));
        }

        static public int GetBlittableStructSizeOf(int typeId)
        {
            var type = GetTypeFromTypeId(typeId);
            return Marshal.SizeOf(type);
        }

        static public int GetTypeIdFromObject(System.Object obj)
        {
            // Uses the indexer, so an unregistered type throws KeyNotFoundException instead of
            // being added, as GetTypeIdFromType would do.
            return typeToTypeIdMap[obj.GetType()];
        }

        static public int GetTypeIdFromType(Type type)
        {
            // Null maps to 0 without touching either map.
            if (type == null)
                return 0;

            int typeId;
            if (!typeToTypeIdMap.TryGetValue(type, out typeId))
            {
                // A new id is the current list length. Example: with 120 types registered, a new
                // type gets id 120 and the list grows to 121.
                typeId = typeIdToTypeMap.Count;
                typeToTypeIdMap[type] = typeId;
                typeIdToTypeMap.Add(type);
            }
            return typeId;
        }

        static public Type GetTypeFromTypeId(int typeId)
        {
            // An id outside the list throws ArgumentOutOfRangeException.
            return typeIdToTypeMap[typeId];
        }

        static public long GetTypeObjectHandleFromTypeId(int typeId)
        {
            return GCHandledObjects.ObjectToGCHandle(GetTypeFromTypeId(typeId));
        }

        public void GetMarshaledTypeSizesAndNames(out long marshaledTypeSizes, out long marshaledTypeNames)
        {
            int[] typesSize;
            string[] typesNames;

            BootstrapHelpers.FillMarshaledTypeSizes(out typesSize, out typesNames);

            marshaledTypeSizes = GCHandledObjects.ArrayToGCHandle(typesSize);
            marshaledTypeNames = GCHandledObjects.ArrayToGCHandle(typesNames);
        }

        public unsafe void SetArrayTypesOfBlittableElements(long arrayTypes, int typeCount)
        {
            arrayTypesOfBlittableElements = new HashSet<Type>();
            for (int c = 0; c < typeCount; ++c)
            {
                // arrayTypes is the address of typeCount ints, each one a type id. Each call
                // replaces the previous set.
                arrayTypesOfBlittableElements.Add(GetTypeFromTypeId(((int*)arrayTypes)[c]));
            }
        }

        public unsafe void SetArrayTypesOfEnumElements(long arrayTypes, int typeCount)
        {
            arrayTypesOfEnumElements = new HashSet<Type>();
            for (int c = 0; c < typeCount; ++c)
            {
                arrayTypesOfEnumElements.Add(GetTypeFromTypeId(((int*)arrayTypes)[c]));
            }
        }

        static public bool IsArrayOfBlittableElements(Type arrayType)
        {
            // SetArrayTypesOfBlittableElements must have run first, or the set is null and this
            // throws NullReferenceException. The same holds for the enum set below.
            return arrayTypesOfBlittableElements.Contains(arrayType);
        }

        static public bool IsArrayOfEnumElements(Type arrayType)
        {
            return arrayTypesOfEnumElements.Contains(arrayType);
        }
    }
}
