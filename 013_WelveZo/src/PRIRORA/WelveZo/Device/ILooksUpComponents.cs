namespace PRIRORA.WelveZo.Device
{
    using System.Collections.Generic;

    /// <summary>
    /// An object that owns child components (accessed with <see cref="ComponentId"/>) that need to be
    /// looked-up.
    /// </summary>
    public interface ILooksUpComponents
    {
        bool IsComposed { get; }

        /// <summary>
        /// The dictionary is exposed directly, so callers can read and change it.
        /// </summary>
        Dictionary<ComponentId, IxsaRioComponent> ComponentsById { get; }

        IxsaRioComponent GetComponent(ComponentId componentId);

        /// <summary>
        /// Null means no device contract version has been validated yet.
        /// </summary>
        Version? ValidatedDeviceContractVersion { get; }
    }
}
