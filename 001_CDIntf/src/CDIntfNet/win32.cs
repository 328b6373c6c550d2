/*
 * Exposes kernel32 calls to load a native library, look up an exported function by name, and
 * unload it.
 */
using System;
using System.Runtime.InteropServices;

namespace CDIntfNet
{
    static class win32
    {

        [DllImport("kernel32.dll")]
        public static extern IntPtr LoadLibrary(string dllToLoad);

        [DllImport("kernel32.dll")]
        public static extern IntPtr GetProcAddress(IntPtr hModule, string procedureName);

        [DllImport("kernel32.dll")]
        public static extern bool FreeLibrary(IntPtr hModule);
    }
}
