namespace WelveZo.Device
{
  using System;

  using PRIRORA.WelveZo.Device;
  using PRIRORA.UtilsLib;

  using DeviceId = DanteFacade.DeviceId;

  /// <summary>
  /// Base class for a buffer of component state changes.
  /// </summary>
  internal abstract class BitmapLoader : IBuffersTxComponentStates
  {
    #region Constructors

    /// <summary>
    /// Initialises a new instance of the <see cref="BitmapLoader" /> class.
    /// </summary>
    protected BitmapLoader()
    {
    }

    #endregion

    #region Properties

    /// <summary>
    /// Gets a value indicating whether any state changes made by the caller will be buffered up
    /// on the next commit or not.
    /// </summary>
    /// <returns>
    /// True if states are intercepted by the buffer, false if they are put up for commit.
    /// </returns>
    public abstract Boolean IsBuffering
    {
      // Derived classes must provide this value; it is the only member that does not throw.
      get;
    }

    #endregion

    bool IBuffersTxComponentStates.StartBuffering(Object componentCache)
    {
      // The explicit interface members all throw, so this base class cannot act as a working
      // buffer through IBuffersTxComponentStates. A derived class has to supply its own buffering.
      throw new NotSupportedException();
    }

    bool IBuffersTxComponentStates.StopBuffering(Object componentCache)
    {
      throw new NotSupportedException();
    }

    void IBuffersTxComponentStates.SetAutoValidateDevice(Boolean includeNullStates)
    {
      throw new NotSupportedException();
    }
  }
}
