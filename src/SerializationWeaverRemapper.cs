/*
 * Implements Unity's IPPtrRemapper: it swaps a UnityEngine.Object for the object a native remapper
 * returns for its instance id, and reports whether serialization callbacks may run.
 */
using UnityEngine.Scripting;

namespace WinRTBridge
{
    [Preserve]
    internal class SerializationWeaverRemapper : UnityEngine.IPPtrRemapper
    {
        private SerializationWeaverRemapper_GetScriptingWrapper remapper;
        /// <summary>
        /// Defaults to true. It is internal and writable, and CanExecuteSerializationCallbacks
        /// returns it as is.
        /// </summary>
        internal bool canExecuteSerializationCallbacks = true;

        public SerializationWeaverRemapper(SerializationWeaverRemapper_GetScriptingWrapper serializationRemapper_Remapper)
        {
            remapper = serializationRemapper_Remapper;
        }

        public object GetNewInstanceToReplaceOldInstance(object value)
        {
            // Null, or any value that is not a UnityEngine.Object, maps to null.
            var obj = value as UnityEngine.Object;
            if (obj != null)
            {
                return GCHandledObjects.GCHandleToObject(remapper(obj.GetInstanceID()));
            }

            return null;
        }

        public bool CanExecuteSerializationCallbacks()
        {
            return canExecuteSerializationCallbacks;
        }
    }
}
