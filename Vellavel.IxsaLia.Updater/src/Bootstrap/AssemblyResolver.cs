/*
 * Supplies assemblies the runtime cannot locate by hooking AppDomain.AssemblyResolve.
 * RegisterResolver installs ResolveAssembly once. ResolveAssembly first returns an already loaded
 * assembly with the same name and culture. Otherwise it loads the assembly from a manifest
 * resource of this assembly, inflating deflate-compressed resources and adding an optional symbol
 * resource. Resources are found through two maps from a lowercased name-and-culture key to a
 * resource name. Names that no resource provides are remembered in _ignoreAssemblies, guarded by
 * _lock, so repeated requests for them return at once.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Threading;
using System.Collections.Generic;
using Resources;

namespace Bootstrap
{
    internal static class AssemblyResolver
    {
        /// <summary>
        /// Guards _ignoreAssemblies, because AssemblyResolve can be raised on several threads at
        /// the same time.
        /// </summary>
        private static readonly object _lock = new object();
        /// <summary>
        /// Keyed by the full requested name exactly as given in ResolveEventArgs.Name; only the
        /// presence of a key is checked, and the stored value is always true.
        /// </summary>
        private static Dictionary<string, bool> _ignoreAssemblies = new Dictionary<string, bool>();

        /// <summary>
        /// Maps a key built by GetResourceKey to the manifest resource name that holds that
        /// assembly; it has one entry, built from ResourceStrings.
        /// </summary>
        private static Dictionary<string, string> _embeddedResources = new Dictionary<string, string>()
        {
            { ResourceStrings.GetString26(), ResourceStrings.GetString27() }
        };

        /// <summary>
        /// Uses the same keys, mapped to symbol resources; it has no entries here, so
        /// LoadFromResources loads assemblies without symbols.
        /// </summary>
        private static Dictionary<string, string> _embeddedSymbols = new Dictionary<string, string>();
        /// <summary>
        /// Set to 1 by the first RegisterResolver call through Interlocked.Exchange.
        /// </summary>
        private static int _resolveAssemblyHookInstalled;

        private static string GetCultureName(System.Globalization.CultureInfo culture) 
        {
            // A null culture maps to the empty string, so it compares equal to a neutral culture,
            // whose Name is also empty.
            if (culture == null) 
            {
                return string.Empty; 
            }
            return culture.Name; 
        }

        private static Assembly FindLoadedAssembly(AssemblyName assemblyName) 
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                var loadedName = assembly.GetName();
                // Matches on simple name and culture only, ignoring case, version and public key
                // token, so any loaded version satisfies the request.
                if (string.Equals(loadedName.Name, assemblyName.Name, StringComparison.InvariantCultureIgnoreCase) && 
                    string.Equals(GetCultureName(loadedName.CultureInfo), GetCultureName(assemblyName.CultureInfo), StringComparison.InvariantCultureIgnoreCase))
                {
                    return assembly;
                }
            }
            return null;
        }

        private static string GetResourceKey(AssemblyName assemblyName) 
        {
            var key = assemblyName.Name.ToLowerInvariant();
            // Only a non-empty culture name adds a prefix. For example, Foo with a neutral culture
            // gives foo; with culture de-DE it gives de-DE, then the GetString24 string, then Foo,
            // all lowercased.
            if (assemblyName.CultureInfo != null && !string.IsNullOrEmpty(assemblyName.CultureInfo.Name))
            {
                key = (GetCultureName(assemblyName.CultureInfo) + ResourceStrings.GetString24() + key).ToLowerInvariant();
            }
            return key;
        }

        private static void CopyStream(Stream source, Stream destination)
        {
            // Copies 81920 bytes per read; the loop ends when Read returns 0 at the end of the
            // source.
            byte[] buffer = new byte[81920];
            int read;
            while ((read = source.Read(buffer, 0, buffer.Length)) != 0)
            { 
                destination.Write(buffer, 0, read); 
            }
        }

        private static Stream LoadResourceStream(string resourceName) 
        {
            Assembly executingAssembly = Assembly.GetExecutingAssembly();
            // Resource names ending with the GetString25 suffix are treated as deflate-compressed
            // and inflated before use.
            if (resourceName.EndsWith(ResourceStrings.GetString25()))
            {
                using (Stream resourceStream = executingAssembly.GetManifestResourceStream(resourceName)) 
                {
                    using (DeflateStream deflateStream = new DeflateStream(resourceStream, CompressionMode.Decompress)) 
                    { 
                        // The inflated bytes are buffered in memory, so the returned stream stays
                        // usable after the using blocks dispose the resource and deflate streams.
                        MemoryStream memoryStream = new MemoryStream();
                        CopyStream(deflateStream, memoryStream); 
                        // Rewound so that callers read from the first byte.
                        memoryStream.Position = 0; 
                        return memoryStream; 
                    } 
                } 
            }
            // Other resources are returned as they are; the result is null if no resource has that
            // name.
            return executingAssembly.GetManifestResourceStream(resourceName);
        }

        private static Stream LoadStreamFromMap(Dictionary<string, string> resourceMap, string key)
        {
            string name;
            // A key missing from the map yields null, which LoadFromResources treats as an
            // assembly that is not embedded.
            if (resourceMap.TryGetValue(key, out name))
            {
                return LoadResourceStream(name); 
            }
            return null;
        }

        private static byte[] ReadAllBytes(Stream stream)
        {
            // Sizes the buffer from Length, so it relies on a seekable stream such as the
            // MemoryStream or manifest stream that LoadResourceStream returns.
            var bytes = new byte[stream.Length];
            stream.Read(bytes, 0, bytes.Length);
            return bytes;
        }

        private static Assembly LoadFromResources(Dictionary<string, string> assemblyMap, Dictionary<string, string> symbolMap, AssemblyName assemblyName)
        {
            // Both maps are looked up with the same key, so an assembly and its symbols share one
            // key.
            string key = GetResourceKey(assemblyName);
            byte[] assemblyBytes;
            using (Stream assemblyStream = LoadStreamFromMap(assemblyMap, key))
            {
                if (assemblyStream == null)
                {
                    // With no assembly resource the result is null, which leaves ResolveAssembly
                    // to record the name and try its retargetable fallback.
                    return null; 
                }
                assemblyBytes = ReadAllBytes(assemblyStream); 
            }

            using (Stream symbolStream = LoadStreamFromMap(symbolMap, key))
            {
                // Symbols are optional; without them the assembly is loaded from its bytes alone.
                if (symbolStream != null)
                {
                    byte[] symbolBytes = ReadAllBytes(symbolStream);
                    return Assembly.Load(assemblyBytes, symbolBytes); 
                }
            }
            return Assembly.Load(assemblyBytes);
        }

        public static Assembly ResolveAssembly(object sender, ResolveEventArgs args)
        {
            string requestedName = args.Name;
            // Parsing into AssemblyName separates the simple name, the culture and the flags used
            // below.
            var assemblyName = new AssemblyName(requestedName);
            lock (_lock) 
            {
                // A name that failed before gets null at once, with no scan of loaded assemblies
                // and no resource read.
                if (_ignoreAssemblies.ContainsKey(requestedName))
                { 
                    return null; 
                }
            }

            // Checked first, so an assembly already in the domain is reused rather than loaded a
            // second time from bytes.
            Assembly assembly = FindLoadedAssembly(assemblyName);
            if (assembly != null)
            { 
                return assembly; 
            }

            assembly = LoadFromResources(_embeddedResources, _embeddedSymbols, assemblyName);
            if (assembly == null)
            {
                lock (_lock) 
                { 
                    // The name is recorded whether or not the retargetable load below succeeds, so
                    // later requests with this exact name return null at the check above.
                    _ignoreAssemblies[requestedName] = true; 
                }
                // Only retargetable references get a second attempt, through the regular
                // Assembly.Load by name.
                if ((assemblyName.Flags & AssemblyNameFlags.Retargetable) != 0)
                { 
                    assembly = Assembly.Load(assemblyName); 
                }
            }
            return assembly;
        }

        public static void RegisterResolver(bool enable)
        {
            // Exchange sets the flag and returns its old value, so only the first call gets past
            // here. Later calls return even if the first call passed false and installed nothing.
            if (Interlocked.Exchange(ref _resolveAssemblyHookInstalled, 1) == 1)
            { 
                return; 
            }

            if (enable)
            {
                AppDomain.CurrentDomain.AssemblyResolve += ResolveAssembly;
            }
        }
    }
}
