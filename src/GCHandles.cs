/*
 * Wraps GCHandle so objects can be held by native code as Int64 values. Strong or weak handles are
 * created, resolved and freed, and the GC variants translate to and from ids in the
 * GCHandledObjects table. PinArray pins an array and reports its address and length. Values 0 and
 * -1 mean no handle.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using BridgeInterface;

namespace WinRTBridge
{
    public sealed class GCHandles : IGCHandles
    {
        public Int64 Create(object objWrapper)
        {
            GCHandle o = GCHandle.Alloc(objWrapper);
            // The returned value is the handle's IntPtr, and it keeps the object alive until
            // Release is called with it.
            return GCHandle.ToIntPtr(o).ToInt64();
        }
        public Int64 CreateWeak(object objWrapper)
        {
            // A weak handle does not keep the object alive; once the object is collected,
            // GetObject returns null for it.
            GCHandle o = GCHandle.Alloc(objWrapper, GCHandleType.Weak);
            return GCHandle.ToIntPtr(o).ToInt64();
        }
        public void Release(Int64 handle)
        {
            if (handle == 0 || handle == -1)
                return;
            // The value must come from one of this class's methods and be released only once.
            GCHandle o = GCHandle.FromIntPtr(new IntPtr(handle));
            o.Free();
        }

        public object GetObject(Int64 handle)
        {
            if (handle == 0 || handle == -1)
                return null;

            GCHandle o = GCHandle.FromIntPtr(new IntPtr(handle));
            return o.Target;
        }
        public Int64 CreateGC(Int64 objWrapper)
        {
            return Create(GCHandledObjects.GCHandleToObject(objWrapper));
        }

        public Int64 CreateWeakGC(Int64 objWrapper)
        {
            return CreateWeak(GCHandledObjects.GCHandleToObject(objWrapper));
        }
        public Int64 GetObjectGC(Int64 handle)
        {
            // Each call enters the target under a new unretained table id, and a collected or
            // absent target yields -1.
            return GCHandledObjects.ObjectToGCHandle(GetObject(handle));
        }
        
        /// <summary>
        /// Returns the pinned handle, with addr set to the first element and len to the element
        /// count. The array stays pinned until the returned value is passed to Release. A non-array
        /// or failed pin returns 0, which Release ignores.
        /// </summary>
        public Int64 PinArray(Int64 objWrapper, out Int64 addr, out Int32 len)
        {
            addr = 0;
            len = 0;

            Array arrayObj = GCHandledObjects.GCHandleToObject(objWrapper) as Array;
            if (arrayObj == null)
            {
                return 0;
            }

            len = arrayObj.Length;

            GCHandle gcHandle = default (GCHandle);
            try
            {
                gcHandle = GCHandle.Alloc(arrayObj, GCHandleType.Pinned);
                if (!gcHandle.IsAllocated)
                {
                    return 0;
                }
                addr = gcHandle.AddrOfPinnedObject().ToInt64();
                return GCHandle.ToIntPtr(gcHandle).ToInt64();
            }
            catch (Exception)
            {
                if (gcHandle.IsAllocated)
                {
                    gcHandle.Free();
                }
                return 0;
            }
        }
    }
}
