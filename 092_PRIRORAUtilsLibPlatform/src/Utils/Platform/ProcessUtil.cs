/*
 * Answers platform questions about the current machine and process: whether Windows is an embedded
 * or LTSC edition, whether it is Windows 8 or newer, whether the user is an administrator, and
 * when an executable was linked. Lookups that can fail return false instead of throwing. A
 * separate namespace declares an attribute whose string argument is ignored.
 */
using System;
using System.IO;
using System.Security.Principal;
using Microsoft.Win32;

namespace Utils.Platform
{
   internal class AssemblyInfoAttribute : Attribute
   {
      public AssemblyInfoAttribute(string str) { }
   }
}

namespace PRIRORA.UtilsLib.Platform
{
   public static class ProcessUtil
   {
      public static bool IsRunningOnWindowsEmbedded
      {
         get
         {
            // Computed once and cached; a failed registry read is cached as false too, so it is
            // not retried.
            if (!isRunningOnWindowsEmbedded.HasValue)
            {
               const string WindowsRegistryKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion";

               try
               {
                  var regValue = (string)(Registry.GetValue(WindowsRegistryKey, "ProductName", null));
                  // Matching is a case-sensitive substring search on ProductName, so a name
                  // containing "Embedded" anywhere matches.
                  bool isEmbedded = regValue.Contains("Embedded") || regValue.Contains("Windows 10 Enterprise LTSC");
                  isRunningOnWindowsEmbedded = regValue != null ? isEmbedded : false;
               }
               catch (Exception e)
               {
                  Console.WriteLine("ProcessUtil: Failed to get Windows product name from registry with {0}", e);
                  isRunningOnWindowsEmbedded = false;
               }
            }
            return isRunningOnWindowsEmbedded.Value;
         }
      }

      public static bool IsRunningOnWindows8OrNewer
      {
         get
         {
            var version = PRIRORA.UtilsLib.ProcessUtil.OSVersion;
            if (version == null) return false;
            // Compares the full version, so 6.1.7601.0 gives false while 6.2.9200.0 or any 10.x
            // gives true; non-NT platforms give false.
            return version.Platform == PlatformID.Win32NT && version.Version >= new Version(windows8MajorVersion, windows8MinorVersion, windows8BuildNumber, 0);
         }
      }

      private static bool? isRunningOnWindowsEmbedded = null;

      /// <summary>
      /// Hack to figure out when the executable was last built
      /// </summary>
      /// <param name="fileName"></param>
      /// <returns></returns>
      public static DateTime GetLinkerTimestamp(string fileName)
      {
         byte[] locationTimestamp = new byte[2048];
         DateTime dtPeHeaderDate = new DateTime(1970,1,1,0,0,0);

         using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
         {
            fs.Read(locationTimestamp, 0, 2048);
            // Reads a 32-bit offset at byte 60, then the timestamp 8 bytes past that offset, as
            // seconds added to the base date; both reads assume the header lies within the first
            // 2048 bytes.
            int i = BitConverter.ToInt32(locationTimestamp, 60);
            int secondsSince1970 = BitConverter.ToInt32(locationTimestamp, i + 8);
            dtPeHeaderDate = dtPeHeaderDate.AddSeconds(secondsSince1970);
            // Only the Hours component of the local UTC offset is added to the timestamp.
            dtPeHeaderDate = dtPeHeaderDate.AddHours(TimeZone.CurrentTimeZone.GetUtcOffset(dtPeHeaderDate).Hours);
         }
         return dtPeHeaderDate;
      }

      public static bool IsInDesignMode
      {
         get
         {
            return false;
         }
      }

      public static bool IsAdministrator()
      {
         try
         {
            // https://stackoverflow.com/questions/1089370/how-would-you-detect-whether-or-not-the-user-is-an-administrator
            WindowsIdentity id = WindowsIdentity.GetCurrent();
            WindowsPrincipal p = new WindowsPrincipal(id);
            return p.IsInRole(WindowsBuiltInRole.Administrator);
         }
         catch (Exception e)
         {
            Console.WriteLine($"ProcessUtil: IsAdministrator: Failed checking for admin with {e}");
            return false;
         }
      }

      private const int windows8MajorVersion = 6;
      private const int windows8MinorVersion = 2;
      private const int windows8BuildNumber = 9200;
   }
}
