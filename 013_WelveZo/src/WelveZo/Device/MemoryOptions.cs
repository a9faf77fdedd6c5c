namespace WelveZo.Device
{
  using System;

  using PRIRORA.WelveZo.Device;

  using DeviceId = DanteFacade.DeviceId;

  /// <summary>
  /// Exposes all the discovered devices and a means to look them up by identifier.
  /// </summary>
  internal abstract class MemoryOptions : ILooksUpDevices
  {
    #region Constructors

    /// <summary>
    /// Initialises a new instance of the <see cref="MemoryOptions" /> class.
    /// </summary>
    protected MemoryOptions()
    {
    }

    #endregion

    #region Properties

    /// <summary>
    /// Gets all the devices as an unmodifiable array.
    /// </summary>
    IxsaRio[] ILooksUpDevices.AllDevices
    {
      // Access through ILooksUpDevices always throws NotSupportedException.
      get { throw new NotSupportedException(); }
    }

    #endregion

    #region Implementation of ILooksUpDevices

    /// <summary>
    /// Gets an array of devices by Dante device id.
    /// </summary>
    /// <param name="deviceId">
    /// The devices to find.
    /// </param>
    /// <returns>
    /// An array of devices.
    /// </returns>
    IxsaRio[] ILooksUpDevices.GetDevices(DeviceId deviceId)
    {
      // Always throws NotSupportedException, whatever device id is passed.
      throw new NotSupportedException();
    }
    #endregion
  }
}
