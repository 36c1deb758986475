/*
 * Gives access to array and list contents through the GCHandledObjects table. Each call turns an
 * Int64 table id back into a ScriptingPinnedArray and reads or writes one element, converting the
 * element at the boundary. Objects cross as table ids, strings as they are, types as integer ids
 * through TypeInformation, and pointers as Int64. The internal helpers copy a native array of ids
 * into an IList and write a Type[] out as native type ids.
 */
using System;
using System.Collections;

using BridgeInterface;

namespace WinRTBridge
{
	public sealed class ArrayTools : IArrayTools
	{
		#region IArrayTools Members

		/// <summary>
		/// value is itself a table id, so passing -1 stores null in the element.
		/// </summary>
		public void SetArrayValue (System.Int64 arrayObject, Int32 index, System.Int64 value)
		{
			ScriptingPinnedArray array = (ScriptingPinnedArray)GCHandledObjects.GCHandleToObject (arrayObject);
			object obj = GCHandledObjects.GCHandleToObject (value);
			array.SetValue (index, obj);
		}

		public Int64 GetArrayValue (Int64 arrayObject, Int32 index)
		{
			ScriptingPinnedArray array = (ScriptingPinnedArray)GCHandledObjects.GCHandleToObject (arrayObject);
			object val = array.GetValue (index);
			// The element is entered as a new unretained table id, so a null element comes back as
			// -1. The entry is cleared by later GCHandledObjects.FreeHandles sweeps unless its
			// count is raised.
			return GCHandledObjects.ObjectToGCHandle (val);
		}

		public void SetArrayStringValue (Int64 arrayObject, Int32 index, String value)
		{
			ScriptingPinnedArray array = (ScriptingPinnedArray)GCHandledObjects.GCHandleToObject (arrayObject);
            array.SetValue(index, value);
		}

		public String GetArrayStringValue (Int64 arrayObject, Int32 index)
		{
			ScriptingPinnedArray array = (ScriptingPinnedArray)GCHandledObjects.GCHandleToObject (arrayObject);
			// This is a plain reference cast: a null element comes back as null, and a non-string
			// element throws InvalidCastException.
			return (String)array.GetValue (index);
		}

		public void SetArrayTypeValue (Int64 arrayObject, Int32 index, Int32 typeId)
		{
			ScriptingPinnedArray array = (ScriptingPinnedArray)GCHandledObjects.GCHandleToObject (arrayObject);
			Type tp = TypeInformation.GetTypeFromTypeId (typeId);
			array.SetValue (index, tp);
		}

		public Int32 GetArrayTypeValue (Int64 arrayObject, Int32 index)
		{
			ScriptingPinnedArray array = (ScriptingPinnedArray)GCHandledObjects.GCHandleToObject (arrayObject);
            // An element that is not a Type throws InvalidCastException here.
            Type obj = (Type) array.GetValue(index);
			return TypeInformation.GetTypeIdFromType (obj);
		}

		public void SetArrayIntPtrValue (Int64 arrayObject, Int32 index, Int64 value)
		{
			ScriptingPinnedArray array = (ScriptingPinnedArray)GCHandledObjects.GCHandleToObject (arrayObject);
			array.SetValue (index, new IntPtr (value));
		}

		public Int64 GetArrayIntPtrValue (Int64 arrayObject, Int32 index)
		{
			ScriptingPinnedArray array = (ScriptingPinnedArray)GCHandledObjects.GCHandleToObject (arrayObject);
			// Unboxing requires the element to be a boxed IntPtr; a null element throws
			// NullReferenceException.
			return ((IntPtr)array.GetValue (index)).ToInt64 ();
		}

		public Int32 GetArrayLength (Int64 arrayObject)
		{
			ScriptingPinnedArray array = (ScriptingPinnedArray)GCHandledObjects.GCHandleToObject (arrayObject);
			return array.Length;
		}

		public object GetArrayObject (Int64 arrayObject)
		{
			ScriptingPinnedArray array = (ScriptingPinnedArray)GCHandledObjects.GCHandleToObject (arrayObject);
			return array.ArrayObject;
		}

		public Int64 GetArrayPointerToElement (Int64 arrayObject)
		{
			ScriptingPinnedArray array = (ScriptingPinnedArray)GCHandledObjects.GCHandleToObject (arrayObject);
			return array.Ptr;
		}
		#endregion

		#region Internal methods
		/// <summary>
		/// Makes list hold exactly objectCount elements, with element i being the object for
		/// scriptingObjects[i]; scriptingObjects must point at objectCount readable ids. For
		/// example, a list of 5 with objectCount 3 has slots 0 to 2 overwritten and slots 4 then 3
		/// removed. A list of 2 with objectCount 4 has slots 0 and 1 overwritten and two elements
		/// appended.
		/// </summary>
		internal unsafe static void FillIListWithObjects (long listObject, long* scriptingObjects, int objectCount)
		{
			IList list = (IList) GCHandledObjects.GCHandleToObject (listObject);

			int listCount = list.Count;
			if (listCount > objectCount) {
				for (int i = 0; i < objectCount; ++i) {
					list [i] = GCHandledObjects.GCHandleToObject (scriptingObjects [i]);
				}
				// Removing from the end keeps the indexes of the remaining items unchanged, so
				// each RemoveAt hits a valid slot.
				for (int i = listCount - 1; i >= objectCount; --i) {
					list.RemoveAt (i);
				}
			} else {
				for (int i = 0; i < listCount; ++i) {
					list [i] = GCHandledObjects.GCHandleToObject (scriptingObjects [i]);
				}
				for (int i = listCount; i < objectCount; ++i) {
					list.Add (GCHandledObjects.GCHandleToObject (scriptingObjects [i]));
				}
			}
		}
			
		/// <summary>
		/// result must have room for one int per element of the wrapped Type[].
		/// </summary>
		internal unsafe static void TypeArrayToNativeTypeArray (long array, int* result)
		{
			Type[] array_as_types = (Type[])((ScriptingPinnedArray)GCHandledObjects.GCHandleToObject (array)).ArrayObject;
			int count = array_as_types.Length;
			for (int i = 0; i < count; ++i) {
				result [i] = TypeInformation.GetTypeIdFromType (array_as_types [i]);
			}
		}
		#endregion
	}
}
