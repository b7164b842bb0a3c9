using System;
using System.Runtime.InteropServices;
using System.Text;

namespace DrasaVan.Converters
{
    /// <summary>
    /// Windows' short (8.3) path names, which hold no spaces.
    /// </summary>
    public static class WindowsPathConverter
    {
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern uint GetShortPathName(string longPath, StringBuilder shortPath, uint size);

        /// <summary>
        /// The short form of an existing path; the path as it is where the system has none.
        /// </summary>
        public static string ToShortPathName(string path)
        {
            if (!OperatingSystem.IsWindows())
            {
                return path;
            }
            var buffer = new StringBuilder(1024);
            var length = GetShortPathName(path, buffer, (uint)buffer.Capacity);
            return length == 0 || length > buffer.Capacity ? path : buffer.ToString();
        }
    }
}
