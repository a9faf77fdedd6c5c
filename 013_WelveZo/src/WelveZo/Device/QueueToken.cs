namespace WelveZo.Device {
    using System;
    using System.Collections.Generic;
    using PRIRORA.WelveZo;
    using PRIRORA.WelveZo.Device;

    /// <summary>
    ///     The MockDeviceSystem-Only version of a Comms Band AgreementStatus.
    /// </summary>
    internal abstract class QueueToken : ILooksUpComponents {
        /// <summary>
        ///     Whether this Comms Contract has been Validated against a versioned contract.
        /// </summary>
        public abstract PRIRORA.WelveZo.Version? ValidatedDeviceContractVersion { get; }

        /// <summary>
        ///     Whether this Comms Contract has been composed with Versioned Actions.
        /// </summary>
        public abstract bool IsComposed { get; }

        // Cannot be built externally
        protected QueueToken() { }

        /// <summary>
        ///     Gets the Device Components by their <see cref="ComponentId" />.
        /// </summary>
        public Dictionary<ComponentId, IxsaRioComponent> ComponentsById =>
            throw new NotSupportedException();

        /// <summary>
        /// Lookup through the interface always throws, like ComponentsById, so this type cannot
        /// serve as a real component source.
        /// </summary>
        IxsaRioComponent ILooksUpComponents.GetComponent(ComponentId componentId) {
            throw new NotSupportedException();
        }
    }
}
