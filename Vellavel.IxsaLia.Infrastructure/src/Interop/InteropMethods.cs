using System.Runtime.InteropServices;

namespace Vellavel.IxsaLia.Infrastructure.Interop
{
    /// <summary>
    /// Win32 calls.
    /// </summary>
    public static class InteropMethods
    {
        /// <summary>
        /// Moves the mouse cursor to these screen coordinates (pixels).
        /// </summary>
        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool SetCursorPos(int x, int y);
    }
}
