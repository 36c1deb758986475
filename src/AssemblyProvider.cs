/*
 * Builds the list of assemblies the bridge works with and loads engine metadata. LoadAssemblies
 * starts with the core library, the engine core module and the proxy assembly, and installs two
 * engine callbacks. It then loads each listed assembly by file name, and finally calls a static
 * Load method in the engine assembly and returns its pointer. The properties expose the stored
 * assemblies afterwards, so LoadAssemblies must run first.
 */
using BridgeInterface;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace WinRTBridge
{
	public static class AssemblyProvider
	{
		#region Internal methods
		internal static IntPtr LoadAssemblies(string[] assemblyPaths)
		{
			List<Assembly> assemblies = new List<Assembly>();
			assemblies.Add(typeof(object).GetTypeInfo().Assembly);

			try
			{
				_unityEngineAssembly = Assembly.Load(new AssemblyName("UnityEngine.CoreModule"));
				UnityEngineInternal.ScriptingUtils.SetupGCHandleToObjectCallback(new UnityEngineInternal.ScriptingUtils.GCHandleToObjectDelegate(handle => WinRTBridge.GetGCHandles().GetObject(handle.ToInt64())));
				UnityEngineInternal.ScriptingUtils._getMethodDelegate = new UnityEngineInternal.GetMethodDelegate(InternalUtils.GetMethod);
				assemblies.Add(_unityEngineAssembly);
			}
			catch (Exception ex)
			{
				ExceptionHandling.LogException(ex, "Failed to load UnityEngine.dll");
				// A missing core module stops loading before the proxy or any listed assembly is
				// loaded, and the caller receives IntPtr.Zero.
				return IntPtr.Zero;
			}

			// Unlike the core module load, a failure here is not caught and propagates to the
			// caller.
			_unityEngineProxyAssembly = Assembly.Load(new AssemblyName("UnityEngineProxy"));
			assemblies.Add(_unityEngineProxyAssembly);

			foreach (string path in assemblyPaths)
			{
				// Matching is exact and case-sensitive on the whole path string, so a path with a
				// directory prefix is not skipped.
				if (path == "UnityEngine.CoreModule.dll" || path == "UnityPlayer.dll" || path == "BridgeInterface.dll" ||
					path == "UnityEngineDelegates.dll" || path == "UnityEngineProxyAssembly.dll" || path == "d3dcompiler_45.dll" ||
					path == "StubCppComponent.dll")
				{
					continue;
				}

				// "Game.dll" becomes "Game", which Assembly.Load resolves by simple name;
				// assemblies that fail to load are silently left out.
				string assemblyName = Path.GetFileNameWithoutExtension(path);
				try
				{
					Assembly assembly = Assembly.Load(new AssemblyName(assemblyName));
					assemblies.Add(assembly);
				}
				catch {}
			}

			_assemblies = assemblies;
			return LoadUnityMetadata();
		}

		private static IntPtr LoadUnityMetadata()
		{
			var mdType = _unityEngineAssembly.GetType("UnityEngine.Internal.$Metadata");
            // Single throws unless exactly one public static method named Load exists; it is
            // invoked with no arguments and its boxed result is unboxed to IntPtr.
            return (IntPtr)mdType.GetTypeInfo().DeclaredMethods.Single(m => m.Name == "Load" && m.IsPublic && m.IsStatic).Invoke(null, null);
		}
        #endregion

        #region Properties
        static List<Assembly> _assemblies;
		/// <summary>
		/// Throws when the stored list is empty.
		/// </summary>
		internal static List<Assembly> LoadedAssemblies { get { if (_assemblies.Count == 0) { throw new Exception ("No assemblies loaded?!"); } return _assemblies; } }

		static Assembly _unityEngineAssembly;
		internal static Assembly UnityEngineAssembly { get { return _unityEngineAssembly; } }

		static Assembly _unityEngineProxyAssembly;
		internal static Assembly UnityEngineProxyAssembly { get { return _unityEngineProxyAssembly; } }
		#endregion
	}
}
