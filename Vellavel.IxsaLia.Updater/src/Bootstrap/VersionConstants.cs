/*
 * Holds two version strings, Version and BaselineVersion, as compile-time constants for use
 * elsewhere in the assembly.
 */
using System;
using System.Runtime.CompilerServices;
namespace Bootstrap
{
    internal class VersionConstants
    {
        internal const string Version = "6.9.3.0";
        internal const string BaselineVersion = "6.0.0";
    }
}
