using System;
using System.Diagnostics;

namespace PRIRORA.TempestUtils
{
	/// <summary>
	/// Process information for the programs' start-up log. The process facts and development
	/// settings themselves are kept by PRIRORA.UtilsLib.ProcessUtil.
	/// </summary>
	public static class ProcessUtil
	{
		/// <summary>
		/// One line describing the running program and its machine: program name and version,
		/// process id, machine, operating system, CLR, bitness, processor count, console or PC and
		/// development mode. Written at start-up by SeverityTraceSource.Begin.
		/// </summary>
		public static string GetSystemInformationString()
		{
			FileVersionInfo version = UtilsLib.ProcessUtil.ExecutableVersionInfo;
			return string.Format("{0} {1} (process {2}) on {3}: {4}, CLR {5}, {6}-bit process on {7}-bit OS, {8} processors, {9}{10}",
				UtilsLib.ProcessUtil.ExecutableName,
				version.FileVersion,
				UtilsLib.ProcessUtil.GetProcessId(),
				UtilsLib.ProcessUtil.MachineName,
				UtilsLib.ProcessUtil.OSVersion,
				Environment.Version,
				Environment.Is64BitProcess ? 64 : 32,
				Environment.Is64BitOperatingSystem ? 64 : 32,
				Environment.ProcessorCount,
				UtilsLib.ProcessUtil.IsOnAConsole ? "console" : "PC",
				UtilsLib.ProcessUtil.IsInDevelopmentMode ? ", development mode" : "");
		}
	}
}
