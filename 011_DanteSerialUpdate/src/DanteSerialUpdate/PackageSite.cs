/*
 * Device proxy bound to one Dante browsing Device: the static factory opens a connection by device
 * name over a RegistrySet driver and returns null when no connection results, otherwise wraps it;
 * DeviceId, summary and ToString all come from the device name.
 */
namespace DanteSerialUpdate
{
  using DanteFacade.Browsing;
  using PRIRORA.TempestSerialProtocol;
  using PRIRORA.SerialUpdate;

  internal class PackageSite : DeviceProxy
  {
    #region Construction

    private PackageSite(Device dante, Connection driver) : base(driver, SoftwareVersionExtractor)
    {
      m_danteDevice = dante;
    }
    /// <summary>
    /// One shared extractor instance is passed to the base constructor of every proxy.
    /// </summary>
    private static readonly IExtractsSoftwareVersion SoftwareVersionExtractor = new UIntSoftwareVersionExtractor();
    public static PackageSite OpenAndInitConnection(Device dante, RegistrySet driver, out string error)
    {
      var serialConnection = OpenAndInitConnection(dante.Name, driver, out error);
      if (serialConnection == null) {return null; }
      return new PackageSite(dante, serialConnection);
    }

    #endregion

    #region Public Properties

    public Device          BrowsingDevice { get { return m_danteDevice; } }
    public override string DeviceId       { get { return BrowsingDevice.Name; } }
    /// <summary>
    /// Ident and type print as uppercase hex, e.g. an ident of 26 shows as "Ident [0x1A]".
    /// </summary>
    public override string DeviceSummary  { get { return string.Format("{0}, Ident [0x{1:X}], Type [0x{2:X}], Ver [{3}]", BrowsingDevice.Name, DeviceIdent, TileType, SoftwareVersionOnHardware); } }

    #endregion

    #region Public Methods

    public override string ToString()
    {
      return BrowsingDevice.Name;
    }

    #endregion

    #region Non-Public Methods

    private readonly Device m_danteDevice;

    #endregion
  }
}
