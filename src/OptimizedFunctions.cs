/*
 * Unity message method names, kept in one internal static string array.
 */
using UnityEngine;
using BridgeInterface;

namespace WinRTBridge {
    internal static class OptimizedFunctions {
        internal static string[] functionStrings = new string[]{"Update","LateUpdate","OnGUI","FixedUpdate","Start","Awake"};
    }
}
