/*
 * Checks that the bridge's shared parts behave as the player and engine expect. It confirms that
 * every bridge instance exposes the same part objects and one engine version counter. It checks
 * that loading assemblies returns the engine's metadata block and installs the engine's two
 * callbacks. It checks that the utility methods pass GUI content, object comparison, garbage
 * collection and root cleanup through, and that the debug log decodes UTF-8 bytes. Objects travel
 * as long handles, made by Player.Handle and turned back into objects by Player.Object.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using UnityEngine;
using UnityEngineInternal;
using Xunit;
using Bridge = WinRTBridge.WinRTBridge;

namespace BridgeTests
{
    public class BridgeTests
    {
        [Fact]
        public void EveryBridgeHandsOutTheSameParts()
        {
            // A second bridge made with new shares every part with the player's bridge, and
            // GetInstance still returns the player's bridge rather than the new one.
            var bridge = Player.Bridge;
            var other = new Bridge();

            Assert.Same(bridge, Bridge.GetInstance());
            Assert.Same(bridge.ExceptionHandling, other.ExceptionHandling);
            Assert.Same(bridge.GCHandles, other.GCHandles);
            Assert.Same(bridge.Marshalling, other.Marshalling);
            Assert.Same(bridge.MethodTools, other.MethodTools);
            Assert.Same(bridge.MonoBehaviourSerialization, other.MonoBehaviourSerialization);
            Assert.Same(bridge.ObjectInstantiation, other.ObjectInstantiation);
            Assert.Same(bridge.TypeInformation, other.TypeInformation);
            Assert.Same(bridge.UnityEngineObjectTools, other.UnityEngineObjectTools);
            Assert.Same(bridge.Utils, other.Utils);
            Assert.Same(bridge.DebugOutput, other.DebugOutput);
            Assert.Same(bridge.GCHandledObjects, other.GCHandledObjects);
            Assert.Same(bridge.ArrayTools, other.ArrayTools);

            // The engine version is shared: bumping it through one bridge shows in the static
            // getter, so a version of 5 reads back as 6.
            int version = Bridge.GetEngineVersion();
            bridge.IncrementEngineVersion();
            Assert.Equal(version + 1, Bridge.GetEngineVersion());
        }

        /// <summary>
        /// Derived hides nothing of Base.Hit(int) but adds Hit(string), so a lookup for Hit(int) on
        /// Derived succeeds only when base types are searched.
        /// </summary>
        class Base
        {
            public void Hit(int a) { }
        }

        class Derived : Base
        {
            public void Hit(string a) { }
        }

        [Fact]
        public void LoadAssembliesReturnsTheEngineMetadata()
        {
            var utils = Player.Bridge.Utils;
            // The metadata class is looked up by its compiled name $Metadata, not the source name
            // _Metadata.
            var load = typeof(UnityEngine.Object).Assembly.GetType("UnityEngine.Internal.$Metadata").GetMethod("Load");
            long metadata = ((IntPtr)load.Invoke(null, null)).ToInt64();

            Assert.NotEqual(0, metadata);
            // LoadAssemblies takes names separated by newlines, with either line ending and a
            // trailing blank allowed. It passes over a name it cannot load and still returns the
            // metadata pointer.
            Assert.Equal(metadata, utils.LoadAssemblies("WinRTBridge.Tests.dll\nUnityEngine.CoreModule.dll"));
            Assert.Equal(metadata, utils.LoadAssemblies("NoSuchAssembly.dll\r\nWinRTBridge.Tests.dll\r\n"));

            // The engine's two callbacks are installed: system GC handles back to objects, and the
            // method lookup that matches parameter types exactly and climbs to base types on request.
            var o = new object();
            long handle = Player.Bridge.GCHandles.Create(o);
            Assert.Same(o, ScriptingUtils.s_GCHandleToObject(new IntPtr(handle)));
            Player.Bridge.GCHandles.Release(handle);
            var getMethod = ScriptingUtils._getMethodDelegate;
            Assert.Equal(typeof(Base), getMethod(typeof(Derived), "Hit", true, true, new[] { typeof(int) }).DeclaringType);
            Assert.Null(getMethod(typeof(Derived), "Hit", false, true, new[] { typeof(int) }));
            // With no parameter types given, the name alone decides and Derived's own Hit is
            // returned; asking for a static Hit finds nothing, since both are instance methods.
            Assert.Equal(typeof(Derived), getMethod(typeof(Derived), "Hit", true, true, null).DeclaringType);
            Assert.Null(getMethod(typeof(Derived), "Hit", true, false, null));

            // A null name list fails: the result is 0 and the reason is kept in
            // LoadAssembliesError.
            Assert.Equal(0, utils.LoadAssemblies(null));
            Assert.StartsWith("Failed to load assemblies:", utils.LoadAssembliesError);
        }

        /// <summary>
        /// NoInlining keeps the new object out of the test's own frame, so nothing on the test's
        /// stack roots it when the collection runs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static WeakReference Unreachable()
        {
            return new WeakReference(new object());
        }

        [Fact]
        public void UtilsHandContentAndObjectsToThePlayer()
        {
            var utils = Player.Bridge.Utils;
            var image = new Texture();
            object[] got = null;

            // A null text reaches the callback as "(Null)", while the tooltip and image pass
            // unchanged.
            utils.ScriptingGUIContentToTempNative(new GUIContent { text = null, tooltip = "tip", image = image }, (text, tooltip, img) => got = new[] { text, tooltip, img });
            Assert.Equal(new object[] { "(Null)", "tip", image }, got);
            // The GC variant takes a handle to the content and hands the image back as a handle,
            // hence Player.Object; the unset tooltip stays null.
            utils.ScriptingGUIContentToTempNativeGC(Player.Handle(new GUIContent { text = "Play", image = image }), (text, tooltip, img) => got = new[] { text, tooltip, Player.Object(img) });
            Assert.Equal(new object[] { "Play", null, image }, got);

            var o = new GameObject();
            // Handles to the same object compare true, and handles to different objects compare
            // false.
            Assert.True(utils.CompareObjects(Player.Handle(o), Player.Handle(o)));
            Assert.False(utils.CompareObjects(Player.Handle(o), Player.Handle(new GameObject())));

            Assert.Equal(GC.MaxGeneration, utils.GCMaxGeneration());
            var unreachable = Unreachable();
            // Collecting the highest generation and then waiting for finalizers frees the object
            // that only the weak reference points at.
            utils.GCCollect(utils.GCMaxGeneration());
            utils.GCWaitForPendingFinalizers();
            Assert.False(unreachable.IsAlive);
            Assert.NotEqual(0, utils.GCGetTotalMemory(true));

            // The stub GUI and Event classes count their root cleanups, so one
            // CleanUnityRootObjects call must raise each count by exactly one.
            int gui = GUI.s_CleanupRootsCalls, events = UnityEngine.Event.s_CleanupRootsCalls;
            utils.CleanUnityRootObjects();
            Assert.Equal(gui + 1, GUI.s_CleanupRootsCalls);
            Assert.Equal(events + 1, UnityEngine.Event.s_CleanupRootsCalls);
        }

        /// <summary>
        /// Only WriteLine is recorded, so each logged message shows up as one line.
        /// </summary>
        class Listener : TraceListener
        {
            public readonly StringBuilder Lines = new StringBuilder();
            public override void Write(string message) { }
            public override void WriteLine(string message) { Lines.AppendLine(message); }
        }

        // Debug.WriteLine is compiled in only in Debug builds, which the README's test command makes.
        [Fact]
        public unsafe void LogWritesTheUtf8MessageToTheDebugListeners()
        {
            var listener = new Listener();
            Trace.Listeners.Add(listener);
            try
            {
                byte[] message = Encoding.UTF8.GetBytes("héllo wörld");
                fixed (byte* p = message)
                {
                    // Log decodes the given number of bytes at the address as UTF-8 and writes
                    // them as one debug line.
                    Player.Bridge.DebugOutput.Log((long)p, message.Length);
                    // The length counts bytes: "hé" is three of them.
                    Player.Bridge.DebugOutput.Log((long)p, 3);
                }
                Assert.Equal("héllo wörld" + Environment.NewLine + "hé" + Environment.NewLine, listener.Lines.ToString());
            }
            finally
            {
                Trace.Listeners.Remove(listener);
            }
        }
    }
}
