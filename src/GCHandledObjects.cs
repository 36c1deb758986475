/*
 * Maintains a table that maps objects to 64-bit ids that can cross to native code. Objects sit in
 * blocks of 2048 slots, each with a reference count held in a pinned int array whose address is
 * given out through GetPointerToReferences. An id packs the block index, the slot and the object's
 * identity hash, and every lookup checks that hash and the count. A count of one means only the
 * table holds the object; FreeHandles sweeps clear such slots, and FreeAllBlocks resets the table
 * to one empty block.
 */
using System;
using System.Security;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using BridgeInterface;

namespace WinRTBridge
{
    public sealed class GCHandledObjects : IGCHandledObjects
    {
        /// <summary>
        /// _blocks is static, so each construction adds one more empty block and replaces
        /// _instance.
        /// </summary>
        public GCHandledObjects()
        {
            _instance = this;
            lock (_blocks)
            {
                _blocks.Add(new Block());
            }
        }

        #region Internal classes
        /// <summary>
        /// Holds 2048 slots, with all state guarded by locking the block itself. Counts are changed
        /// with Interlocked operations, keeping each update atomic for anyone reading the array
        /// through its pinned address.
        /// </summary>
        internal class Block
        {

            /// <summary>
            /// A shift of 11 gives 2048 slots per block and a mask of 2047, and the same shift
            /// places the block index above the slot in an id.
            /// </summary>
            public const int kMaxHandlesShift = 11;
            public const int kMaxHandlesPerBlock = 1 << kMaxHandlesShift;
            public const int kHandleMask = kMaxHandlesPerBlock - 1;

            /// <summary>
            /// This is the count a slot gets when only the table holds its object; retain adds one
            /// more.
            /// </summary>
            public const int kObjectAllocateOnlyByGCHandledObjects = 1;

            /// <summary>
            /// Pins _handlesReferenceCount so its address stays fixed for PtrToReferences; the
            /// finalizer frees it.
            /// </summary>
            GCHandle _handleToReferences;

            object[] _handles = new object[kMaxHandlesPerBlock];
            int[] _handlesReferenceCount = new int[kMaxHandlesPerBlock]; // 0 -> no reference, 1 -> referenced once, preserved 2 -> referenced 1, preserved 3 -> referenced 2...	
            /// <summary>
            /// Counts consecutive sweeps in which a slot's count was exactly one; the slot is
            /// cleared on the second.
            /// </summary>
            int[] _handlesPendingForDeletionFrameCount = new int[kMaxHandlesPerBlock];

            /// <summary>
            /// Equals 2048 minus the number of non-null slots, as Validate checks.
            /// </summary>
            int _freeHandlesCount;
            /// <summary>
            /// Marks the slot where the next search for a free slot begins.
            /// </summary>
            int _cachedNextFreeHandle;

            public Block()
            {
                _handleToReferences = GCHandle.Alloc(_handlesReferenceCount, GCHandleType.Pinned);
                _freeHandlesCount = kMaxHandlesPerBlock;
                _cachedNextFreeHandle = 0;
            }

            ~Block()
            {
                _handleToReferences.Free();
            }

            public IntPtr PtrToReferences
            {
                get
                {
                    return _handleToReferences.AddrOfPinnedObject();
                }
            }

            /// <summary>
            /// Searches circularly from the cursor for a null slot, checking at most 2048 slots,
            /// and returns its index, or -1 when the block is full. A retained object starts at
            /// count two and an unretained one at one. For example, with slots 0 to 4 taken and the
            /// cursor left at 4 by the last allocation, the search moves to 5 and returns it.
            /// </summary>
            public int AllocateHandle(object o, bool retain)
            {
                lock (this)
                {
                    if (_freeHandlesCount == 0)
                        return -1;
                    for (int i = 0; i < kMaxHandlesPerBlock; i++)
                    {
                        if (_handles[_cachedNextFreeHandle] == null)
                        {
                            break;
                        }
                        _cachedNextFreeHandle = (_cachedNextFreeHandle + 1) % kMaxHandlesPerBlock;
                    }
                    int ret = _cachedNextFreeHandle;
                    if (_handles[ret] != null || _handlesReferenceCount[ret] >= kObjectAllocateOnlyByGCHandledObjects)
                    {
                        ExceptionHandling.LogException(new System.Exception("GCHandledObjects::AllocateHandle failed to find free handle"));
                    }
                    _handles[ret] = o;
                    _handlesReferenceCount[ret] = kObjectAllocateOnlyByGCHandledObjects + (retain ? 1 : 0);
                    _handlesPendingForDeletionFrameCount[ret] = 0;

                    --_freeHandlesCount;

                    return ret;
                }
            }

            public void DecreaseRefCountAndFreeHandle(int handleId)
            {
                lock (this)
                {
                    // Releases one retain: a count of two drops to one and FreeHandle then clears
                    // the slot at once, while a higher count leaves the slot in place.
                    Interlocked.Decrement(ref _handlesReferenceCount[handleId]);
                    FreeHandle(handleId);
                }
            }

            public void FreeHandle(int handleId)
            {
                lock (this)
                {
                    // Comparing 1 with 1 leaves the count unchanged and serves as an atomic test
                    // that the count is exactly one; only then is the slot cleared.
                    if (Interlocked.CompareExchange(ref _handlesReferenceCount[handleId], kObjectAllocateOnlyByGCHandledObjects, kObjectAllocateOnlyByGCHandledObjects) == kObjectAllocateOnlyByGCHandledObjects)
                    {
                        if (_handles[handleId] != null)
                        {
                            Interlocked.Exchange(ref _handlesReferenceCount[handleId], 0);
                            _handles[handleId] = null;
                            _freeHandlesCount++;
                        }
                        else
                        {
                            ExceptionHandling.LogException(new System.Exception("Trying to free freed object."));
                        }
                    }
                }
            }

            public void FreeHandles()
            {
                // A block with every slot free is skipped without taking the lock.
                if (_freeHandlesCount == kMaxHandlesPerBlock)
                    return;

                lock (this)
                {
                    for (int i = 0; i < kMaxHandlesPerBlock; ++i)
                    {
                        // For example, an unretained object at count one survives the first sweep
                        // (counter 1) and is cleared by the second (counter 2). Any sweep that
                        // sees another count resets the counter, so raising the count between
                        // sweeps keeps the object.
                        if (Interlocked.CompareExchange(ref _handlesReferenceCount[i], kObjectAllocateOnlyByGCHandledObjects, kObjectAllocateOnlyByGCHandledObjects) == kObjectAllocateOnlyByGCHandledObjects)
                        {
                            ++_handlesPendingForDeletionFrameCount[i];
                            if (_handles[i] != null && _handlesPendingForDeletionFrameCount[i] > 1)
                            {
                                Interlocked.Exchange(ref _handlesReferenceCount[i], 0);
                                _handles[i] = null;
                                _freeHandlesCount++;
                            }
                        }
                        else
                        {
                            _handlesPendingForDeletionFrameCount[i] = 0;
                        }
                    }
                }
            }

            public int FreeHandleCount { get { return _freeHandlesCount; } }
            public object[] Handles { get { return _handles; } }
            public int[] HandlesReferenceCount { get { return _handlesReferenceCount; } }

            /// <summary>
            /// Logs any breach of the block's rules: no negative count, no more counted slots than
            /// occupied ones, and occupied slots equal to 2048 minus the free count.
            /// </summary>
            public void Validate()
            {
                int objectCount = 0;
                int countOfAllocatedObject = 0;
                for (int i = 0; i < kMaxHandlesPerBlock; i++)
                {
                    if (_handles[i] != null)
                    {
                        objectCount++;
                    }

                    if (_handlesReferenceCount[i] < 0)
                    {
                        ExceptionHandling.LogException(new System.Exception("Impossible"));
                    }

                    if (_handlesReferenceCount[i] >= kObjectAllocateOnlyByGCHandledObjects)
                    {
                        countOfAllocatedObject++;
                    }
                }
                if (countOfAllocatedObject > objectCount)
                {
                    ExceptionHandling.LogException(new System.Exception("Impossible"));
                }

                if (objectCount != kMaxHandlesPerBlock - _freeHandlesCount)
                {
                    ExceptionHandling.LogException(new System.Exception("Impossible"));
                }
            }
        }

        #endregion

        #region IGCHandledObjects Members

        /// <summary>
        /// blockId must index an existing block; the returned address lets callers read or change
        /// that block's counts directly.
        /// </summary>
        public Int64 GetPointerToReferences(Int32 blockId)
        {
            lock (_blocks)
            {
                if (blockId >= _blocks.Count)
                {
                    ExceptionHandling.LogException(new Exception("Requested in correct block " + blockId + ", max blocks " + _blocks.Count));
                }
                return _blocks[blockId].PtrToReferences.ToInt64();
            }
        }

        T ConvertObject<T>(Int64 handle)
        {
            // -1 is the null id and yields default(T): false, 0, 0.0, null, or IntPtr.Zero for
            // pointers. Other ids unbox, which needs the stored object to be exactly of type T.
            if (handle == -1)
                return default(T);
            return (T) GCHandleToObject(handle);
        }

        public bool ConvertObjectToBool(Int64 handle)
        {
            return ConvertObject<bool>(handle);
		}

		public Int32 ConvertObjectToInt32(Int64 handle)
		{
            return ConvertObject<Int32>(handle);
		}

		public Single ConvertObjectToSingle(Int64 handle)
		{
            return ConvertObject<Single>(handle);
		}

		public Double ConvertObjectToDouble(Int64 handle)
		{
			return ConvertObject<Double>(handle);
		}

		public String ConvertObjectToString(Int64 handle)
		{
            return ConvertObject<String>(handle);
		}

        public Int64 ConvertObjectToPointer(Int64 handle)
        {
            return ConvertObject<IntPtr>(handle).ToInt64();
        }
		#endregion

        #region Internal methods

        /// <summary>
        /// Packs an id from the block index shifted left 11 bits, OR the slot, in the low 32 bits,
        /// with the identity hash in the high 32 bits. Block 2, slot 5 gives a low part of 2*2048+5
        /// = 4101.
        /// </summary>
        static long GenerateHandleIdDbg(int blockId, int objectHandleIdInBlock, object o)
        {
            //**************************************
            // Creating unique handle id from
            // 11 bits for blockId (max 2048 blocks , * MaximumHandlesPerBlock 2048 == 4M references)
            // 11 bits for handleIdInBlock (max 2048 - MaximumHandlesPerBlock 2048 == 4M references)
            // 32 bits for HashCode
            Int64 localHandleId = (((Int64)blockId) << Block.kMaxHandlesShift) | (Int64)objectHandleIdInBlock;
            int hashCode = RuntimeHelpers.GetHashCode(o);
            // Shifting left by 32 clears the low 32 bits, so the hash's sign cannot disturb the
            // block and slot bits.
            long handleId = localHandleId | ((Int64)hashCode << 32);

            return handleId;
        }

        static public long ObjectToGCHandle(object o)
        {
            return ObjectToGCHandle(o, false);
        }

        static public long ObjectToGCHandleRetain(object o)
        {
            return ObjectToGCHandle(o, true);
        }

        /// <summary>
        /// null maps to -1. The first block with a free slot is used, and when all blocks are full
        /// a new one is created. The new block's id uses the index it will have once appended.
        /// </summary>
        static long ObjectToGCHandle(object o, bool retain)
        {
            if (o == null)
                return -1;
            lock (_blocks)
            {
                for (int blockId = 0; blockId < _blocks.Count; ++blockId)
                {
                    if (_blocks[blockId].FreeHandleCount > 0)
                    {
                        return GenerateHandleIdDbg(blockId, _blocks[blockId].AllocateHandle(o, retain), o);
                    }
                }

                Block b = new Block();
                long handleId = GenerateHandleIdDbg(_blocks.Count, b.AllocateHandle(o, retain), o);
                _blocks.Add(b);
                return handleId;
            }
        }

        /// <summary>
        /// Releases one retain taken by ObjectToGCHandleRetain, and -1 is ignored. The slot's
        /// object is checked against the id's hash, then its count is lowered, clearing the slot if
        /// the count reaches one.
        /// </summary>
        public static void FreeRetainedGCHandledObject(Int64 handleId)
        {
            if (handleId == -1)
                return;
            ObjectDebugInfo dbgInfo = new ObjectDebugInfo(handleId);

            lock (_blocks)
            {
                // Just check if object reference matched
                object o = _blocks[dbgInfo.BlockID].Handles[dbgInfo.HandleIdInBlock];

                ValidateObject(dbgInfo, o, "FreeGCHandledObject");

                _blocks[dbgInfo.BlockID].DecreaseRefCountAndFreeHandle(dbgInfo.HandleIdInBlock);
            }
        }

        /// <summary>
        /// Decodes the id and reads the slot under the list lock. A hash mismatch or a count below
        /// one is logged, not thrown.
        /// </summary>
        static public object GCHandleToObject(long handleId)
        {
            if (handleId == -1)
                return null;

            ObjectDebugInfo dbgInfo = new ObjectDebugInfo(handleId); // Create debug structure
            object o;
            lock (_blocks)
            {
                o = _blocks[dbgInfo.BlockID].Handles[dbgInfo.HandleIdInBlock];
                ValidateObject(dbgInfo, o, "GCHandleToObject");
            }
            return o;
        }

       /// <summary>
       /// Both callers hold the _blocks lock. The log reports the expected and found hashes along
       /// with thread ids and a stack trace.
       /// </summary>
       static void ValidateObject(ObjectDebugInfo dbgInfo, object o, string message)
        {
            int refCount = _blocks[dbgInfo.BlockID].HandlesReferenceCount[dbgInfo.HandleIdInBlock];
            int hashCode = RuntimeHelpers.GetHashCode(o);
            if (dbgInfo.HashCode != hashCode || refCount < 1)
            {
                ExceptionHandling.LogException(new System.Exception("Incorrect hashcode or refCount - (" + message + ")" + "\n" +
                        "Hash: expected " + hashCode + " was " + dbgInfo.HashCode + dbgInfo.ToString() + ", RefCount: " + refCount + "\n" +
                        dbgInfo.ToString() + ", AllocatedObjectCount: " + AllocatedObjectCountInternal + "\n" +
                        "MainThreadId: " + InternalUtils.GetMainThreadId() + ", ThisThreadId: " + Environment.CurrentManagedThreadId + "\n" +
                        "StackTrace: " + InternalUtils.GetStackTrace())
                );
            }
        }

        /// <summary>
        /// Unwraps a ScriptingPinnedArray entry to the array it holds; other entries are returned
        /// unchanged.
        /// </summary>
        static public object GCHandleToPinnedArrayObject(long handleId)
        {
            if (handleId == -1)
                return null;

            object o = GCHandleToObject(handleId);
            if (o is ScriptingPinnedArray)
                return ((ScriptingPinnedArray)o).ArrayObject;
            return o;
        }

        /// <summary>
        /// A -1 id yields 0 here, not -1. Otherwise the object is wrapped in a new
        /// ScriptingPinnedArray and entered under a new unretained id.
        /// </summary>
        public Int64 ArrayHandleToPinnedGCHandle(Int64 handleId)
        {
            if (handleId == -1)
                return 0;
            return ArrayToGCHandle(GCHandleToObject(handleId));
        }

        static public Int64 ArrayToGCHandle(object o)
        {
            if (o == null)
                return -1;
            return ObjectToGCHandle(new ScriptingPinnedArray(o));
        }
		#endregion

		#region Private methods
        /// <summary>
        /// This list is shared by all instances; lock it before reading or changing it.
        /// </summary>
        static List<Block> _blocks = new List<Block>();
        #endregion

        #region Properties
        static GCHandledObjects _instance;

        internal struct ObjectDebugInfo
        {
            int _hashCode;
            Int64 _localHandleId;
            int _blockID;
            int _handleIdInBlock;

            internal int HashCode { get { return _hashCode; } }
            internal Int64 LocalHandleId { get { return _localHandleId; } }
            internal int BlockID { get { return _blockID; } }
            internal int HandleIdInBlock { get { return _handleIdInBlock; } }

            /// <summary>
            /// Reverses GenerateHandleIdDbg: a low part of 4101 gives block 4101 &gt;&gt; 11 = 2
            /// and slot 4101 &amp; 2047 = 5.
            /// </summary>
            internal ObjectDebugInfo(Int64 handleId)
            {
                _hashCode = (int)(handleId >> 32);
                _localHandleId = handleId & 0xFFFFFFFFL;
                _blockID = (int)(_localHandleId >> Block.kMaxHandlesShift);
                _handleIdInBlock = (int)(_localHandleId & Block.kHandleMask);
            }   

            public override string ToString()
            {
                return "(HashCode: " + _hashCode + " BlockID: " + _blockID + " HandleIdInBlock: " + _handleIdInBlock + ")";
            }
        }

        public static int AllocatedObjectCountInternal
        {
            get
            {
                int allocatedObjectCount = 0;
                lock (_blocks)
                {
                    for (int i = 0; i < _blocks.Count; ++i)
                    {
                        // Each block contributes 2048 minus its free count.
                        allocatedObjectCount += Block.kMaxHandlesPerBlock - _blocks[i].FreeHandleCount;
                    }
                }
                return allocatedObjectCount;
            }
        }

        public int AllocatedObjectCount
        {
            get
            {
                return AllocatedObjectCountInternal;
            }
        }

        public int BlockCount
        {
            get
            {
                lock (_blocks)
                {
                    return _blocks.Count;
                }
            }
        }

        #endregion

        /// <summary>
        /// Runs one sweep over every block; see Block.FreeHandles for the two-sweep rule.
        /// </summary>
        public void FreeHandles()
        {
            lock (_blocks)
            {
                foreach (Block b in _blocks)
                {
                    b.FreeHandles();
                }
            }
        }

        public void ValidateBlocks()
        {
            lock (_blocks)
            {
                for (int blockId = 0; blockId < _blocks.Count; ++blockId)
                {
                    _blocks[blockId].Validate();
                }
            }
        }

        /// <summary>
        /// Compares caller-supplied block, slot, count and pointer values with the table. The first
        /// mismatch is thrown, caught and logged, so nothing reaches the caller.
        /// </summary>
        public void ValidateObject(Int64 handleId, int blockId, int handleIdInBlock, int referenceCount, Int64 ptrToReferences)
        {
            try
            {
                ObjectDebugInfo dbgInfo = new ObjectDebugInfo(handleId);
                if (dbgInfo.BlockID != blockId)
                {
                    throw new System.Exception("ValidateObject: blockId");
                }

                if (dbgInfo.HandleIdInBlock != handleIdInBlock)
                {
                    throw new System.Exception("ValidateObject: handleIdInBlock");
                }
                Block block;
                lock (_blocks)
                {
                    block = _blocks[blockId];
                }

                int refCountInBlock = block.HandlesReferenceCount[handleIdInBlock];
                if (referenceCount != refCountInBlock)
                {
                    throw new System.Exception("ValidateObject: referenceCount");
                }

                if (ptrToReferences != block.PtrToReferences.ToInt64())
                {
                    throw new System.Exception("ValidateObject: ptrToReferences");
                }
                object o = block.Handles[handleIdInBlock];
                if (dbgInfo.HashCode != RuntimeHelpers.GetHashCode(o))
                {
                    throw new System.Exception("ValidateObject: Incorrect hashcode");
                }
            }
            catch (Exception ex)
            {
                ExceptionHandling.LogException(ex);
            }
        }

        /// <summary>
        /// Destroys ALL managed references.
        /// </summary>
        public void FreeAllBlocks(bool checkForLeaks)
        {
            try
            {
                FreeHandles();

                if (checkForLeaks)
                {
                    int allocatedCount = AllocatedObjectCount;
                    if (allocatedCount > 0)
                    {
                        ExceptionHandling.LogException(new Exception("There were still " + allocatedCount + " allocated objects."));
                    }
                }
                // Dropping every block invalidates all ids handed out so far; the old blocks'
                // pinned arrays are released by their finalizers.
                lock (_blocks)
                {
                    _blocks.Clear();
                    _blocks.Add(new Block());
                }
            }
            catch (Exception ex)
            {
                ExceptionHandling.LogException(ex);
            }
        }
    }
}
