/*
 * Abstract base for component lookup whose subclasses supply the validated contract version and
 * the composed flag, while its dictionary and explicit lookup members always throw
 * NotSupportedException.
 */
using System;
using System.Collections.Generic;

namespace PRIRORA.WelveZo.Device
{
    internal abstract class ActivityQueue : ILooksUpComponents
    {
        public abstract Version? ValidatedDeviceContractVersion { get; }

        public abstract bool IsComposed { get; }

        public Dictionary<ComponentId, IxsaRioComponent> ComponentsById
        {
            get { throw new NotSupportedException(); }
        }

        IxsaRioComponent ILooksUpComponents.GetComponent(ComponentId componentId)
        {
            throw new NotSupportedException();
        }
    }
}
