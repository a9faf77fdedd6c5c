/*
 * Reads the TCP/IP binding order from the registry and changes it through an external tool.
 * GetAdaptersBindingInfo turns the Tcpip Linkage Bind list into Info entries numbered by their
 * position in that list. MoveAdapterBindingToBottom runs nvspbind.exe from the Utils\Tools folder
 * beside the running executable, quoting the adapter name with EscapeArgument. Both public methods
 * log exceptions to the trace source instead of throwing them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.Win32;
using PRIRORA.Severity;
using PRIRORA.UtilsLib.Platform;
using Process = System.Diagnostics.Process;

namespace PRIRORA.NetworkUtils.Platform
{
	///  <summary>
	/// AdapterBindingOrder contains utils for examining and updating the network adapater binding order.
	///  </summary>
	public class AdapterBindingOrder
	{
		private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("AdapterBindingOrder", SourceLevels.Error);

		/// <summary>
		/// Represents a single adapter binding
		/// </summary>
		public class Info
		{
			public int BindingOrder { get; set; }

			public string GuidStr { get; set; }
		}

		/// <summary>
		/// GetAdaptersBindingInfo - returns a list of each adapter's binding order.
		/// </summary>
		/// <returns></returns>
		public static List<Info> GetAdaptersBindingInfo()
		{
			var output = new List<Info>();
			try
			{
				using (var key = Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\services\\Tcpip\\Linkage"))
				{
					if (key != null)
					{
						var value = key.GetValue("Bind");
						var bindStreams = value as string[];
						int bindingOrder = 0;
						if (bindStreams != null)
						{
							// An entry such as "\Device\{guid}" becomes "{guid}". bindingOrder
							// increments each time AddRange enumerates the Select, so the first
							// entry gets 0, the second 1, and so on. A missing key or a
							// non-multi-string value leaves the list empty.
							output.AddRange(bindStreams.Select(x => new Info
							{
								BindingOrder = bindingOrder++,
								GuidStr = x.Replace("\\Device\\", string.Empty)
							}));
						}
					}
				}
			}
			catch (Exception e)
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, "GetAdaptersBindingInfo threw {0}", e);
			}
			return output;
		}

		/// <summary>
		/// MoveAdapterBindingToBottom - moves the adapter's ms_tcpip binding to the bottom of the binding order.
		/// </summary>
		/// <param name="adapterName"></param>
		public static void MoveAdapterBindingToBottom(string adapterName)
		{
			try
			{
				var procStartInfo = new ProcessStartInfo
				{
					FileName = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName) + @"\Utils\Tools\nvspbind.exe",
					Arguments = "/-- \"" + EscapeArgument(adapterName) + "\" ms_tcpip",
					UseShellExecute = true,
					WindowStyle = ProcessWindowStyle.Hidden,
					RedirectStandardOutput = false,
					RedirectStandardError = false
				};

				var process = new Process {StartInfo = procStartInfo};
				process.Start();
				// Polls once a second until the tool exits, blocking the calling thread for the
				// whole run.
				while (!process.HasExited)
				{
					Thread.Sleep(1000);
				}
				process.Close();
			}
			catch (Exception e)
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, "MoveAdapterBindingToBottom threw {0}", e);
			}
		}

		private static string EscapeArgument(string value)
		{
			// Doubles any backslashes in front of a quote and escapes the quote, so a"b becomes
			// a\"b and a\"b becomes a\\\"b. Trailing backslashes are then doubled, so C:\dir\
			// becomes C:\dir\\ and cannot escape the closing quote the caller appends. Null
			// becomes an empty string.
			var escaped = Regex.Replace(value ?? string.Empty, @"(\\*)""", @"$1$1\""");
			return Regex.Replace(escaped, @"(\\+)$", @"$1$1");
		}
	}
}
