/*
 * Checks through the Win32 CreateFile call whether another handle holds a file, and polls that
 * check until the file is free or a timeout passes. There is a blocking wait that sleeps the
 * thread and an async one that awaits Task.Delay.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Win32.SafeHandles;


namespace PRIRORA.UtilsLib
{
    public static class FileSystemUtils
    {
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern SafeFileHandle CreateFile(string lpFileName, FileSystemRights dwDesiredAccess, FileShare dwShareMode,
                                                        IntPtr lpSecurityAttributes, FileMode dwCreationDisposition,
                                                        FileOptions dwFlagsAndAttributes, IntPtr hTemplateFile);

        public static bool FileIsInUse(string fileName)
        {
            bool isInUse = false;

            // The handle is opened only as a probe and released at once by the using block.
            using (SafeFileHandle handle = CreateFile(fileName, FileSystemRights.Modify, FileShare.Write, IntPtr.Zero, FileMode.Open, FileOptions.None, IntPtr.Zero))
            {
                // Only error 32, the Win32 sharing violation, counts as in use, so a missing or
                // unreadable file reports false.
                if (handle.IsInvalid && Marshal.GetLastWin32Error() == 32)
                    isInUse = true;
            }

            return isInUse;
        }


        public static bool WaitForFileToBeUnused(string fileName, int timeoutMs)
        {
            int endTime = Environment.TickCount + timeoutMs;
            bool isInUse;

            // The file is polled every 100 ms. With timeoutMs 500 that is about six checks, and
            // with 0 there is exactly one. The result is the last check.
            while ((isInUse = FileIsInUse(fileName)) && (Environment.TickCount < endTime))
            {
                Thread.Sleep(100);
            }

            return !isInUse;
        }


        public static async Task<bool> WaitForFileToBeUnusedAsync(string fileName, int timeoutMs)
        {
            int endTime = Environment.TickCount + timeoutMs;
            bool isInUse;

            while ((isInUse = FileIsInUse(fileName)) && (Environment.TickCount < endTime))
            {
                await Task.Delay(100);
            }

            return !isInUse;
        }
    }
}
