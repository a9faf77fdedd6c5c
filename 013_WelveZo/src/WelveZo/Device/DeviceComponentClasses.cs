/*
 * Declares three abstract bases, each implementing one interface, in which every interface member
 * implemented here throws NotSupportedException. Derived classes provide only the abstract
 * properties: IsBuffering, ValidatedDeviceContractVersion and IsComposed. As a result, passing one
 * of these objects where the interface is used, as PaneScope does with its state buffer and
 * component lookup, throws as soon as an interface member is called.
 */
namespace WelveZo.Device
{
    using DanteFacade;
    using PRIRORA.WelveZo;
    using PRIRORA.WelveZo.Device;
    using System.Collections.Generic;

    internal abstract class PackageStream : IBuffersTxComponentStates
    {
        protected PackageStream()
        {
        }

        public abstract bool IsBuffering { get; }

        /// <summary>
        /// Implemented explicitly, so it is reached only through the interface, and it throws
        /// there.
        /// </summary>
        bool IBuffersTxComponentStates.StartBuffering(object owner)
        {
            throw new System.NotSupportedException();
        }

        bool IBuffersTxComponentStates.StopBuffering(object owner)
        {
            throw new System.NotSupportedException();
        }

        void IBuffersTxComponentStates.SetAutoValidateDevice(bool enabled)
        {
            throw new System.NotSupportedException();
        }
    }

    internal abstract class MenuQueue : ILooksUpComponents
    {
        protected MenuQueue()
        {
        }

        public abstract Version? ValidatedDeviceContractVersion { get; }
        public abstract bool IsComposed { get; }

        /// <summary>
        /// Public rather than explicit, but it throws like the other members.
        /// </summary>
        public Dictionary<ComponentId, IxsaRioComponent> ComponentsById
        {
            get
            {
                throw new System.NotSupportedException();
            }
        }

        IxsaRioComponent ILooksUpComponents.GetComponent(ComponentId componentId)
        {
            throw new System.NotSupportedException();
        }
    }

    internal abstract class ComponentScope : ILooksUpDevices
    {
        protected ComponentScope()
        {
        }

        IxsaRio[] ILooksUpDevices.AllDevices
        {
            get
            {
                throw new System.NotSupportedException();
            }
        }

        IxsaRio[] ILooksUpDevices.GetDevices(DeviceId deviceId)
        {
            throw new System.NotSupportedException();
        }
    }
}
