// Stand-in for the Dante status a PRIRORA Dante device reports over ConMon (the Dante firmware's own,
// Fenrovo vendor id), as plain values the placing code may set: its manufacturer and model names, its
// one network interface's MAC address (its IPv4 address is the one the stand-in gives it, Address in
// StandInDeviceRouting.cs; the interface is up), its sample rate and the rates it takes, and its clock
// (source, preferred master). How it answers status requests and sets its rate is ConMonStatus.cs.
using System;
using System.Linq;
using System.Net.NetworkInformation;

public sealed partial class StandInDevice
{
    string m_manufacturerName, m_modelName;
    PhysicalAddress m_macAddress;

    /// <summary>The manufacturer name it reports: by default the text of its manufacturer id (up to its first zero byte).</summary>
    public string ManufacturerName
    {
        get { return m_manufacturerName ?? new string(ManufacturerId.TakeWhile(b => b != 0).Select(b => (char)b).ToArray()); }
        set { m_manufacturerName = value; }
    }

    /// <summary>The model name it reports: by default its model id in hex digits, leading zeros left out.</summary>
    public string ModelName
    {
        get { return m_modelName ?? BitConverter.ToString(ModelId).Replace("-", "").TrimStart('0'); }
        set { m_modelName = value; }
    }

    /// <summary>Its interface's MAC address: unless set, the one its device id (an EUI-64) is made from.</summary>
    public PhysicalAddress MacAddress
    {
        get { return m_macAddress ?? new PhysicalAddress(new[] { DeviceId[0], DeviceId[1], DeviceId[2], DeviceId[5], DeviceId[6], DeviceId[7] }); }
        set { m_macAddress = value; }
    }

    /// <summary>Its sample rate in Hz, 48000 unless set; the srate control sets it to one of <see cref="AvailableSampleRates"/>.</summary>
    public uint SampleRate { get; set; } = 48000;

    public uint[] AvailableSampleRates { get; set; } = { 44100, 48000, 88200, 96000 };

    /// <summary>Its clock source: 0 its internal clock, else an external one.</summary>
    public ushort ClockSource { get; set; }

    public bool PreferredMaster { get; set; }
}
