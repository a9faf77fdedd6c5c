/*
 * Keeps one adapter's IP configuration in line with a saved copy. TryRestore is the entry point:
 * it stores the adapter, takes a snapshot of its current settings and subscribes to
 * IpSettingsChanged. It then checks the adapter, either restoring from the saved Memento or, when
 * nothing is saved, saving the current settings as the baseline. Later change events only re-save,
 * and only when the hardware is enabled and connected, the settings differ from the saved copy,
 * and the static address data is valid. Both paths run under lockObj and share savedSettings and
 * the SettingsWereRestored flag.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.NetworkInformation;
using PRIRORA.Severity;

namespace PRIRORA.NetworkUtils.Platform
{
	/// <summary>
	/// Logic for monitoring the adapter configs for a change, 
	/// restoring some parameters from saved settings if the changed values are detected as 
	/// some known bad condition.
	/// Saving settings only when an adapter is changed.
	/// Saved settings: DHCP enabled, IP Address, Net Mask, DNS Addresses and gateway, per adapter
	/// </summary>
	public class SettingsRestore
	{
		public const double AdapterRestoreWaitTimeSecs = 50.0;
		private static readonly SeverityTraceSource Log = new SeverityTraceSource(nameof(SettingsRestore), SourceLevels.Warning);
		private AdapterConfig adapterConfig;
		private SettingsRestoreUtils restoreUtils;
		private IpSettings currentIpSettings;
		/// <summary>
		/// Null until loaded or first saved; SettingsChangedFromSaved treats null as changed, so
		/// the first valid event always saves.
		/// </summary>
		private SettingsRestoreUtils.Memento savedSettings;
		private bool restoreAttempted;
		private bool settingsWereRestored;
		private readonly object lockObj = new object();
		private const string ApipaPrefix = "169.254.";


		/// <summary>
		/// Restore adapter (as configured) from saved settings, if necessary
		/// </summary>
		public void TryRestore(AdapterConfig ac)
		{
			// Created from the adapter's Id and connection name on every call, before the lock is
			// taken.
			restoreUtils = new SettingsRestoreUtils(ac.Id, ac.ConnectionName);
			lock (lockObj)
			{
				RestoreAttempted = true;
				adapterConfig = ac;
				// The Check methods compare against this snapshot; it is not refreshed after a
				// restore action changes the adapter.
				currentIpSettings = adapterConfig.CurrentIpSettings;  // get known adapter settings
				// The handler takes lockObj too, so change events raised on other threads during
				// the check below wait until it finishes.
				adapterConfig.IpSettingsChanged += OnIpSettingsChanged;  // subscribe to the hw change callbacks
				CheckAndRestoreAdapterSettings();
			}
		}
		public bool RestoreAttempted { get { return restoreAttempted; } private set { restoreAttempted = value; } }
		public bool SettingsWereRestored { get { return settingsWereRestored; } private set { settingsWereRestored = value; } }

		private void CheckAndRestoreAdapterSettings()
		{
			// When any of the three conditions fails, nothing is loaded, restored or saved.
			if (adapterConfig.AvailableForUse && adapterConfig.IpEnabled && adapterConfig.MediaConnected)
			{
				savedSettings = restoreUtils.LoadIpSettings();
				if (savedSettings != null)
				{
					Log.TraceEvent(TraceEventType.Information, 0, $"CheckAndRestoreAdapterSettings called for {adapterConfig.Id}");

					// Runs before the name check, which reads SettingsWereRestored to avoid a
					// second save.
					RestoreSettings(savedSettings);
					CheckForAdapterNameChange(savedSettings);
				}
				else
				{
					Log.TraceEvent(TraceEventType.Information, 0, $"CheckAndRestoreAdapterSettings: no saved settings for {adapterConfig.Id}");
					restoreUtils.SaveIpSettings(adapterConfig.CurrentIpSettings);
				}
			}
			else
			{
				Log.TraceEvent(TraceEventType.Information, 0, $"CheckAndRestoreAdapterSettings: not attempting restore for adapter \"{adapterConfig.Id}\" due to not having IP enabled");
			}
		}

		private void RestoreSettings(SettingsRestoreUtils.Memento saved)
		{
			// Saved DHCP with current static switches to DHCP; saved DHCP with current DHCP does
			// nothing; a saved static setup checks address, gateway and DNS separately, and each
			// can be applied on its own.
			if (saved.DhcpMode && currentIpSettings.StaticMode())
			{
				RestoreDhcpMode();
			}
			else if (!saved.DhcpMode)
			{
				CheckForIpAddressChange(saved);
				CheckForGatewayChange(saved);
				CheckForDnsChange(saved);
			}
		}

		private void RestoreDhcpMode()
		{
			Log.TraceEvent(TraceEventType.Warning, 0, $"RestoreDhcpMode setting DHCP mode for {adapterConfig.Id}");
			adapterConfig.SetDhcpMode();
			SettingsWereRestored = true;
		}

		/// <summary>
		/// Checks adapter for change in IP address
		/// </summary>
		private void CheckForIpAddressChange(SettingsRestoreUtils.Memento saved)
		{

			if (!Equals(currentIpSettings.UnvalidatedIpAddress, saved.IpAddress)
			    &&
					IpAddressUtils.IsLegalAdapterIpv4Address(saved.IpAddress)
					&& IpAddressUtils.ValidIpv4String(saved.NetMask))
			{
				Log.TraceEvent(TraceEventType.Warning, 0, "CheckForIpAddressChange updating static IP for {0} with \"{1} {2}\"", adapterConfig.Id, saved.IpAddress, saved.NetMask);
				adapterConfig.SetFixedMode(saved.IpAddress, saved.NetMask);
				SettingsWereRestored = true;
			}
		}

		/// <summary>
		/// Called to check if the gateway has been changed from a known bad condition.
		/// </summary>
		private void CheckForGatewayChange(SettingsRestoreUtils.Memento saved)
		{
			if (IpAddressUtils.ValidIpv4String(saved.GatewayAddress) && !saved.GatewayAddress.Equals(currentIpSettings.Gateway))
			{
				Log.TraceEvent(TraceEventType.Warning, 0, "CheckForGatewayChange setting Gateway for {0} with \"{1}\"", adapterConfig.Id, saved.GatewayAddress);
				if (saved.GatewayAddress.Equals(IPAddress.Any.ToString())) {
					adapterConfig.SetFixedGateway(saved.IpAddress);
				} else {
					adapterConfig.SetFixedGateway(saved.GatewayAddress);
				}
				SettingsWereRestored = true;
			}
		}

		/// <summary>
		/// Called to check if the DNS has been changed from a known bad condition.
		/// </summary>
		private void CheckForDnsChange(SettingsRestoreUtils.Memento saved)
		{
			// DNS is stored as one space-separated string and split back into addresses; an empty
			// or blank saved value is never applied.
			if (!Equals(saved.DnsAddresses, currentIpSettings.DnsAddrs) && !string.IsNullOrWhiteSpace(saved.DnsAddresses))
			{
				Log.TraceEvent(TraceEventType.Warning, 0, "CheckForDnsChange setting DNS for {0} with \"{1}\"", adapterConfig.Id, saved.DnsAddresses);
				adapterConfig.SetFixedDns(saved.DnsAddresses.Split(' '), true);
				SettingsWereRestored = true;
			}
		}

		private void CheckForAdapterNameChange(SettingsRestoreUtils.Memento saved)
		{
			// A plain connection rename, with no restore, triggers a fresh save under the new
			// name.
			if (!Equals(saved.ConnectionName, adapterConfig.ConnectionName))
			{
				Log.TraceEvent(TraceEventType.Warning, 0, $"CheckForAdapterNameChange: re-saving as the connection name for adapter {adapterConfig.Id} has changed from \"{savedSettings.ConnectionName}\" to \"{adapterConfig.ConnectionName}\" since last settings save.");
				// don't re-save if we did a restore because that would have already re-saved the name
				if (!SettingsWereRestored)
				{
					restoreUtils.SaveIpSettings(adapterConfig.CurrentIpSettings);
				}
			}
		}

		private void OnIpSettingsChanged(object sender, IpSettingsChangeEventArgs args)
		{
			lock (lockObj)
			{
				// Change events only save settings; they never trigger a restore.
				if (SaveIpSettingsNeeded(args))
				{
					Log.TraceEvent(TraceEventType.Information, 0, $"OnIpSettingsChanged: saving new IP settings {args.NewIpSettings}");
					// The memento returned by the save becomes the new baseline for later
					// comparisons.
					savedSettings = restoreUtils.SaveIpSettings(args.NewIpSettings);
				}
			}
		}

		private bool SaveIpSettingsNeeded(IpSettingsChangeEventArgs args)
		{
			// Reads the adapter's current hardware state rather than anything carried in the event
			// args.
			var hwArgs = adapterConfig.CurrentHwSettings;
			Log.TraceEvent(TraceEventType.Information, 0, $"SaveIpSettingsNeeded called: hw settings {hwArgs}\n IP settings {args.NewIpSettings}");
			return hwArgs.Enabled && hwArgs.BoolMediaConnectionStatus && SettingsChangedFromSaved(args.NewIpSettings) && ValidIpAddressInformation(args.NewIpSettings);
		}

		private bool SettingsChangedFromSaved(IpSettings ipSettings)
		{
			var isChanged = false;
			if (savedSettings != null)
			{
				// For DHCP, address fields are ignored: it counts as changed only if the saved
				// mode was static. For static, a saved DHCP mode or any difference in address,
				// mask, DNS or gateway counts as changed.
				if (ipSettings.DhcpMode)
				{
					isChanged = !savedSettings.DhcpMode;
				}
				else 
				{
					if (savedSettings.DhcpMode)
						isChanged = true;
					else
						isChanged = ipSettings.IpAddr != savedSettings.IpAddress || ipSettings.NetMask != savedSettings.NetMask || ipSettings.DnsAddrs != savedSettings.DnsAddresses || ipSettings.Gateway != savedSettings.GatewayAddress;
				}
			}
			else
			{
				isChanged = true;
			}

			Log.TraceEvent(TraceEventType.Information, 0, "SettingsChangedFromSaved returns {0}", isChanged);
			return isChanged;
		}

		private bool ValidIpAddressInformation(IpSettings ipSettings)
		{
			// DHCP settings always pass. Static settings fail with multiple valid addresses or an
			// address rejected by IsLegalAdapterIpv4Address. An APIPA address is only logged here;
			// its acceptance depends on that check.
			if (ipSettings.StaticMode())
			{
				if (ipSettings.HasMultipleIpAddresses)
				{
					Log.TraceEvent(TraceEventType.Warning, 0, $"ValidIpAddressInformation: not saving data for {adapterConfig.Id} as multiple address condition was detected.");
					return false;
				}
				else
				{
					if (ipSettings.IpAddr.StartsWith(ApipaPrefix))
						Log.TraceEvent(TraceEventType.Information, 0, $"ValidIpAddressInformation: an APIPA address {ipSettings.IpAddr} was detected for {adapterConfig.Id}");
					var retVal = IpAddressUtils.IsLegalAdapterIpv4Address(ipSettings.IpAddr);
					if (!retVal)
						Log.TraceEvent(TraceEventType.Warning, 0, $"ValidIpAddressInformation: not saving data for {adapterConfig.Id} as invalid address {ipSettings.IpAddr} was detected.");
					return retVal;
				}
			}

			return true;
		}
	}
}
