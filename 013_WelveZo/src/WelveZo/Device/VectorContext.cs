namespace WelveZo.Device
{
  using System;
  using System.Collections.Generic;

  using PRIRORA.WelveZo;
  using PRIRORA.WelveZo.Device;

  using Version = PRIRORA.WelveZo.Version;

  /// <summary>
  /// Exposes a component which has been created by the device as well as its identifier.
  /// </summary>
  internal abstract class VectorContext : ILooksUpComponents
  {
    #region Constructors

    /// <summary>
    /// Initialises a new instance of the <see cref="VectorContext" /> class.
    /// </summary>
    protected VectorContext()
    {
    }

    #endregion

    #region Properties

    /// <summary>
    /// Gets the components by Id as an unmodifiable dictionary.
    /// </summary>
    public Dictionary<ComponentId, IxsaRioComponent> ComponentsById
    {
      // This getter always throws, so a derived class only works as a lookup if it hides or
      // replaces this member.
      get { throw new NotSupportedException(); }
    }

    /// <summary>
    /// Gets a value indicating whether this object is fully composed, this is done when
    /// the browser gets or waits for the compose command from the outside to finish
    /// when the static components are added, and all the dynamic components (device channels)
    /// are ready to be added.
    /// </summary>
    public abstract Boolean IsComposed
    {
      get;
    }

    /// <summary>
    /// Gets the contract version (only if we know what version) that the device
    /// has been validated against.
    /// </summary>
    public abstract Nullable<Version> ValidatedDeviceContractVersion
    {
      get;
    }

    #endregion

    #region ILooksUpComponents implementation

    /// <summary>
    /// Looks for and returns a component by its id.
    /// </summary>
    /// <param name="idToFind">
    /// The component Id.
    /// </param>
    /// <returns>
    /// The component, if it does not exist, an exception is thrown.
    /// </returns>
    IxsaRioComponent ILooksUpComponents.GetComponent(ComponentId idToFind)
    {
      // The explicit implementation always throws NotSupportedException and never returns a
      // component.
      throw new NotSupportedException();
    }
    #endregion
  }
}
