/*
 * Implements ILooksUpComponents only for composition state and contract version, which subclasses
 * supply; ComponentsById and GetComponent throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Device;

namespace WelveZo.Device
{
    /// <summary> A decorator for <see cref="ILooksUpComponents" />. </summary>
    internal abstract class MemoryScope : ILooksUpComponents
    {
        /// <summary>
        /// This member is public, so it throws even when called on the class directly, not only
        /// through the interface.
        /// </summary>
        public Dictionary<ComponentId, IxsaRioComponent> ComponentsById
        {
            get { throw new NotSupportedException(); }
        }

        IxsaRioComponent ILooksUpComponents.GetComponent(ComponentId componentId)
        {
            throw new NotSupportedException();
        }

        public abstract PRIRORA.WelveZo.Version? ValidatedDeviceContractVersion { get; }
        public abstract Boolean IsComposed { get; }
    }
}
