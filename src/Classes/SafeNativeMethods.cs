using System;
using System.IO;
using System.Runtime.InteropServices;

namespace XConvert.Classes
{
    internal static class SafeNativeMethods
    {
        /// <summary>
        /// The drive type of a network drive.
        /// </summary>
        internal const int DRIVE_REMOTE = 4;

        /// <summary>
        /// Retrieves the drive type of the drive that holds a path.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns>The drive type.</returns>
        internal static int GetDriveTypeMethod(string path)
        {
            // A relative path is made absolute against the current directory first, so its root is
            // the working directory's drive.
            return GetDriveType(Path.GetPathRoot(Path.Combine(Environment.CurrentDirectory, path)));
        }

        [DllImport("kernel32.dll")]
        private static extern int GetDriveType([MarshalAs(UnmanagedType.LPStr)]string driveName);
    }
}
