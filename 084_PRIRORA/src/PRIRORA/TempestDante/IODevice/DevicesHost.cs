using System;
using System.Linq;

using PRIRORA.IODevice;
using PRIRORA.NetworkTypes.IODevice;

using PRIRORA.SolraLor;

namespace PRIRORA.TempestDante.IODevice
{

  /// <summary>
  /// The host for Dante devices.
  /// </summary>
  public sealed class DevicesHost : PRIRORA.IODevice.DevicesHost
  {

    /// <summary>
    /// Singleton.
    /// </summary>
    public static DevicesHost Instance { get { return instance.Value; } }
    /// <summary>
    /// Created on first access only; Lazy's default mode makes that construction thread-safe, so
    /// every caller shares the one host.
    /// </summary>
    private static readonly Lazy<DevicesHost> instance = new Lazy<DevicesHost>(() => new DevicesHost());

    private DevicesHost()
    {
      AcceptsAttachments = true;

      NetworkStatus = NetworkStatus.Connected;
    }

    /// <summary>
    /// Add the given Dante classification.
    /// </summary>
    public void RegisterSupportedClassification(DanteDeviceClassification classification)
    {
      // A null or already registered classification is ignored, so registering the same one twice
      // leaves a single entry.
      if (classification == null || SupportedClassifications.Contains(classification))
        return;

      AddSupportedClassification(classification);
    }

    /// <summary>
    /// Gets the host's ID.
    /// </summary>
    public override int Id { get { return 0; } }


    /// <summary>
    /// Returns the device's name as it should be displayed in the UI.
    /// </summary>
    public override string BuildDeviceName(DeviceDriverBase deviceDriver)
    {
      // The UI name is the driver's own name, with nothing added to mark the host.
      return deviceDriver.Name;
    }

    /// <summary>
    /// Assigns a hosting index to the given device.
    /// </summary>
    public bool GenerateHostingIndex(out ushort hostingIndex)
    {
      // Assign the lowest hosting index not already assigned.
      hostingIndex = (from newIndex in Enumerable.Range(0, 65535)
                      select (ushort)newIndex).First
          // Ensure no hosted device already has this hosting index
          (newIndex => HostedDevices.All(hd => hd.IndexOnHost != newIndex));

      // Always reports success; when all 65535 candidates (0 to 65534) are taken, First throws
      // instead of returning false.
      return true;
    }

    /// <summary>
    /// Gets a string representation of the DevicesHost object.
    /// </summary>
    public override string ToString() { return "Dante"; }

  }


}
