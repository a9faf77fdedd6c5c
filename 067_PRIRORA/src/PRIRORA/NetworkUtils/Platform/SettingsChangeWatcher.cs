/*
 * Keeps registered network adapters informed of hardware and IP setting changes. The constructor
 * hooks the system NetworkChange address and availability events. Each event, or a forced check on
 * a background task, takes the shared lock and compares settings against what each registered
 * receiver currently holds: first WMI hardware settings for physical adapters, then IP settings
 * from NetworkInterface. Receivers live in one GUID-keyed map that AddChangeReceiver fills under
 * the same lock, so registration and checks never overlap. When settings differ, each differing
 * field is logged and the receiver is handed the new settings.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Management;
using System.Net.NetworkInformation;
using PRIRORA.NetworkUtils;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform;

namespace PRIRORA.NetworkUtils.Platform
{
////////////////////////////////////////////////////////////////////////////////
/// <summary>
/// SettingsChangeWatcher - This is a singleton class that watches for Network adapter configuration
/// changes and hardware events.
///
/// Networking adapters register with this watcher instance to be alerted of changes.
/// </summary>
////////////////////////////////////////////////////////////////////////////////
public class SettingsChangeWatcher : Singleton<SettingsChangeWatcher>
	{
		private const string activeId = "SELECT * FROM Win32_NetworkAdapterConfiguration";
		/// <summary>
		/// This query is used by the hardware check. It limits WMI results to physical adapters, so
		/// adapters that are not physical never reach receivers through the hardware path.
		/// </summary>
		private const string currentUri = "SELECT * FROM Win32_NetworkAdapter WHERE PhysicalAdapter=\"True\"";

		private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("SettingsChangeWatcher", SourceLevels.Information);

		/// <summary>
		/// Maps a GUID string to its receiver. The hardware check looks receivers up by the WMI
		/// GUID and the IP check by NetworkInterface.Id. The map is read and written only under
		/// m_watcherInactiveLockToken.
		/// </summary>
		private readonly Dictionary<string, IAdapterChangeReceiver> m_guidStrToAdapterMap;
		private readonly NetworkInterfaceUtils m_networkInterfaceUtils = new NetworkInterfaceUtils();
		private readonly object m_watcherInactiveLockToken = new object();

		/// <summary>
		/// SettingsChangeWatcher - this class is a singleton class that watches for changes in the network interface settings.
		/// Program code registers adapters with this class, which checks their settings whenever the system reports a network change.
		/// When a change occurs, this class informs the adapter that the configuration changed for each interface.
		/// </summary>
		public SettingsChangeWatcher()
		{
			m_guidStrToAdapterMap = new Dictionary<string, IAdapterChangeReceiver>();
			// These events are raised on system threads, so the handlers may run concurrently with
			// each other and with AddChangeReceiver. The lock in LockAndCheckForSettingsChanges
			// serializes them.
			NetworkChange.NetworkAddressChanged += OnNetworkAddressChanged;
			NetworkChange.NetworkAvailabilityChanged += OnNetworkAvailabilityChanged;
		}

		/// <summary>
		/// AddChangeReceiver - adds a Network adapter that need to monitor for device changes.
		/// </summary>
		/// <param name="receiver"></param>
		public void AddChangeReceiver(IAdapterChangeReceiver receiver)
		{
			lock (m_watcherInactiveLockToken)
			{
				// A second receiver whose GUID is already registered is rejected and logged, and
				// the first one stays in place.
				if (!m_guidStrToAdapterMap.ContainsKey(receiver.GuidStr))
				{
					m_guidStrToAdapterMap.Add(receiver.GuidStr, receiver);
				}
				else
				{
					s_trace.TraceEvent(TraceEventType.Error, 0, "Cannot add duplicate adapter with GUID {0}", receiver.GuidStr);
				}
			}
		}

		/// <summary>
		/// ForceCheckForSettingsChanges - forces an immediate check for settings changes on a background task.
		/// </summary>
		public void ForceCheckForSettingsChanges()
		{
			// Returns at once. The check runs on a thread-pool task and waits for the same lock as
			// the event handlers.
			System.Threading.Tasks.Task.Run(() => ForceCheckForAllSettingsChanges());
		}

		private void OnNetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
		{
			// The debug name labels this event thread while the check runs. Both checks catch
			// their own exceptions, so ClearDebugName is reached afterwards.
			ThreadManager.AddAndSetDebugName("Network Adapter Availability Change");
			s_trace.TraceEvent(TraceEventType.Information, 0, "OnNetworkAvailabilityChanged available={0}", e.IsAvailable);
			LockAndCheckForSettingsChanges();
			ThreadManager.ClearDebugName();
		}

		private void OnNetworkAddressChanged(object sender, EventArgs e)
		{
			ThreadManager.AddAndSetDebugName("Network Adapter Settings Change");
			s_trace.TraceEvent(TraceEventType.Verbose, 0, "OnNetworkAddressChanged");
			LockAndCheckForSettingsChanges();
			ThreadManager.ClearDebugName();
		}

		private void LockAndCheckForSettingsChanges()
		{
			lock (m_watcherInactiveLockToken)
			{
				// Hardware is checked before IP settings, so within one pass a receiver is told
				// about an enable or media change before any IP change.
				CheckForAdapterHardwareChanges();
				CheckForAdapterIpSettingsChanges();
			}
		}

		private void CheckForAdapterHardwareChanges()
		{
			try
			{
				int start = Environment.TickCount;
				var managementScope = new ManagementScope(@"\\.\ROOT\cimv2");

				// During application shutdown the WMI query is skipped and only the timing is
				// logged.
				if (!UtilsLib.LifetimeManagement.ApplicationHasBegunShuttingDown)
				{
					using (var adapterManagementObjectSearcher = new ManagementObjectSearcher(managementScope, new ObjectQuery(currentUri)))
					{
						var managementObjects = adapterManagementObjectSearcher.Get();
						foreach (ManagementBaseObject managementObject in managementObjects)
						{
							var guidStr = AdapterWmiUtils.GetGuidStr(managementObject);

							// Adapters that have no registered receiver are ignored.
							if (m_guidStrToAdapterMap.TryGetValue(guidStr, out IAdapterChangeReceiver watcherConfiguredAdapter))
							{
								s_trace.TraceEvent(TraceEventType.Verbose, 0, "Got guid = {0} for adapter id {1}", watcherConfiguredAdapter.GuidStr, watcherConfiguredAdapter.Id);
								var hwSettings = AdapterWmiUtils.GetHwSettings(managementObject);
								CheckForHwSettingChanged(watcherConfiguredAdapter, hwSettings);
							}
						}
					}
				}
				// Elapsed milliseconds come from Environment.TickCount; for example, a start of
				// 5000 and an end of 5320 logs 320.
				s_trace.TraceEvent(TraceEventType.Verbose, 0, "CheckForAdapterHardwareChanges took {0}", Environment.TickCount - start);
			}
			catch (Exception e)
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, "CheckForAdapterHardwareChanges: Exception {0}", e);
			}
		}

		private void CheckForAdapterIpSettingsChanges()
		{
			try
			{
				int softwarestart = Environment.TickCount;
				foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
				{
					// Receivers are matched here by NetworkInterface.Id. A receiver's GuidStr must
					// therefore equal that value as well as the GUID string
					// AdapterWmiUtils.GetGuidStr returns for the hardware check.
					if (m_guidStrToAdapterMap.ContainsKey(adapter.Id))
					{
						s_trace.TraceEvent(TraceEventType.Verbose, 0, "Checking IP settings for \"{0} {1}\"", adapter.Name, adapter.Description);
						var ipSettings = m_networkInterfaceUtils.GetIpSettings(adapter);

						// When no IP settings can be read, the failure is logged and the receiver
						// keeps its previous IP settings.
						if (ipSettings != null)
						{
							CheckIpSettingsChanged(m_guidStrToAdapterMap[adapter.Id], ipSettings);
						}
						else
						{
							s_trace.TraceEvent(TraceEventType.Error, 0, "CheckForAdapterIpSettingsChanges: Could not get IP settings for {0}", adapter.Name);
						}
					}
				}
				s_trace.TraceEvent(TraceEventType.Verbose, 0, "CheckForAdapterIpSettingsChanges took {0}", Environment.TickCount - softwarestart);
			}
			catch (Exception e)
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, "CheckForAdapterIpSettingsChanges: Exception {0}", e);
			}
		}

		private void CheckForHwSettingChanged(IAdapterChangeReceiver adapter, HwSettings newSettings)
		{
			HwSettings oldSettings = adapter.CurrentHwSettings;
			// Compares against the receiver's current settings, so nothing is logged or sent when
			// they are equal. Each field check below only adds a log line, and one
			// HardwareSettingsChanged call covers all differing fields.
			if (!newSettings.Equals(oldSettings))
			{
				s_trace.TraceEvent(TraceEventType.Information, 0, "HwChange change detected for {0}", newSettings.NetConnectionId);

				if (newSettings.Enabled != oldSettings.Enabled)
				{
					s_trace.TraceEvent(TraceEventType.Information, 0, "Adapter '{0}' Enabled change from \"{1}\" to \"{2}\"", adapter.Id, oldSettings.Enabled, newSettings.Enabled);
				}

				if (newSettings.MediaConnectionStatus != oldSettings.MediaConnectionStatus)
				{
					s_trace.TraceEvent(TraceEventType.Information, 0, "Adapter '{0}' media state change from \"{1}\" to \"{2}\"", adapter.Id,
						oldSettings.MediaConnectionStatus.GetUserDescription(), newSettings.MediaConnectionStatus.GetUserDescription());
				}

				if (newSettings.LastErrorCode != oldSettings.LastErrorCode)
				{
					s_trace.TraceEvent(TraceEventType.Information, 0, "Adapter '{0}' last error code change from \"{1}\" to \"{2}\"", adapter.Id, oldSettings.LastErrorCode, newSettings.LastErrorCode);
				}

				if (newSettings.ConfigManagerErrCode != oldSettings.ConfigManagerErrCode)
				{
					s_trace.TraceEvent(TraceEventType.Information, 0, "Adapter '{0}' config manager error code change from \"{1}\" to \"{2}\"", adapter.Id, oldSettings.ConfigManagerErrCode, newSettings.ConfigManagerErrCode);
				}

				if (newSettings.ErrorDescription != oldSettings.ErrorDescription)
				{
					s_trace.TraceEvent(TraceEventType.Information, 0, "Adapter '{0}' last error description change from \"{1}\" to \"{2}\"", adapter.Id, oldSettings.ErrorDescription, newSettings.ErrorDescription);
				}

				// Updates adapter references to HW settings
				adapter.HardwareSettingsChanged(newSettings);
			}
		}

		private void CheckIpSettingsChanged(IAdapterChangeReceiver adapter, IpSettings newSettings)
		{
			IpSettings oldSettings = adapter.CurrentIpSettings;
			// Same pattern as the hardware check: the field checks only log, and a single
			// IpSettingsChanged call follows whatever fields differ.
			if (!newSettings.Equals(oldSettings))
			{
				s_trace.TraceEvent(TraceEventType.Information, 0, "CheckIpSettingsChanged: change detected for {0} old=\"{1}\" new=\"{2}\"", adapter.Id, oldSettings, newSettings);

				if (newSettings.IpEnabled != oldSettings.IpEnabled)
				{
					s_trace.TraceEvent(TraceEventType.Information, 0, "Adapter '{0}' IP Enabled change from \"{1}\" to \"{2}\"", adapter.Id, oldSettings.IpEnabled, newSettings.IpEnabled);
				}

				if (newSettings.UnvalidatedIpAddress != oldSettings.UnvalidatedIpAddress)
				{
					s_trace.TraceEvent(TraceEventType.Information, 0, "Adapter '{0}' IP address change from \"{1}\" to \"{2}\"", adapter.Id, oldSettings.UnvalidatedIpAddress, newSettings.UnvalidatedIpAddress);
				}

				if (newSettings.NetMask != oldSettings.NetMask)
				{
					s_trace.TraceEvent(TraceEventType.Information, 0, "Adapter '{0}' IP netmask change from \"{1}\" to \"{2}\"", adapter.Id, oldSettings.NetMask, newSettings.NetMask);
				}

				if (newSettings.DnsAddrs != oldSettings.DnsAddrs)
				{
					s_trace.TraceEvent(TraceEventType.Information, 0, "Adapter '{0}' IP DNS addrs change from \"{1}\" to \"{2}\"", adapter.Id, oldSettings.DnsAddrs, newSettings.DnsAddrs);
				}

				if (newSettings.Gateway != oldSettings.Gateway)
				{
					s_trace.TraceEvent(TraceEventType.Information, 0, "Adapter '{0}' IP gateway change from \"{1}\" to \"{2}\"", adapter.Id, oldSettings.Gateway, newSettings.Gateway);
				}

				if (newSettings.DhcpMode != oldSettings.DhcpMode)
				{
					s_trace.TraceEvent(TraceEventType.Information, 0, "Adapter '{0}' DHCP mode change from \"{1}\" to \"{2}\"", adapter.Id, oldSettings.DhcpMode, newSettings.DhcpMode);
				}

				// Updates adapter references to IP settings
				adapter.IpSettingsChanged(newSettings);
			}
		}

		private void ForceCheckForAllSettingsChanges()
		{
			try
			{
				ThreadManager.AddAndSetDebugName("Force Check Network Adapter Settings Change");

				LockAndCheckForSettingsChanges();
				return;
			}
			catch (Exception e)
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, "ForceCheckForSettingsChanges: Exception: {0}", e);
				// Exceptions that escape the locked check are rethrown only when
				// ProcessUtil.UnhandledExceptionsTerminateProcess is set; otherwise they end here
				// after being logged.
				if (UtilsLib.ProcessUtil.UnhandledExceptionsTerminateProcess)
				{
					throw;
				}
			}
			finally
			{
				// Runs on every path, including the early return and a rethrow, so the task
				// thread's debug name is always cleared.
				ThreadManager.ClearDebugName();
			}
		}
	}
}
