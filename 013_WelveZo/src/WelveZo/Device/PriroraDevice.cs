using System;
using System.Collections.Generic;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.UtilsLib;

namespace WelveZo.Device
{
    /// <summary>
    /// Takes one string argument and keeps nothing from it, so applying it attaches a marker only
    /// and carries no data at runtime.
    /// </summary>
    class AssemblyInfoAttribute : Attribute { public AssemblyInfoAttribute(String str) { } }
} 


namespace PRIRORA.WelveZo.Device
{
    /// <summary>
    /// this is a convenience class holding all information necessary to construct a
    /// priroraConMon device in the context of a {@link DeviceTracker}.
    /// </summary>
    public sealed class PriroraDeviceConstructionArguments : DeviceConstructionArguments
    {
        /// <summary>
        /// Never null once constructed; the constructor asserts this before storing it.
        /// </summary>
        private readonly HashSet<Version> supportedVersions;

        public PriroraDeviceConstructionArguments(String initialDeviceName, Client conMonClient,
            HashSet<Version> supportedDeviceContractVersions,
            Object deviceContext = null)
            : base(initialDeviceName, conMonClient, deviceContext)
        {
            // Reject a null set here so the getter's copy constructor always has a source.
            PriroraAssert.Assert(supportedDeviceContractVersions != null);
            supportedVersions = supportedDeviceContractVersions;
        }

        
        public HashSet<Version> SupportedDeviceContractVersions
        {
            // Returns a fresh copy on every read, so callers can change the result without
            // touching the stored set, and each read allocates.
            get { return new HashSet<Version>(supportedVersions); }
        }
    }    
}




namespace PRIRORA.WelveZo.Device
{
    /// <summary>
    /// Provides a static property <see cref="Instance"/> to access internal instances of
    /// <see cref="ISpecifiesDevicesBehaviour"/> and serves as a globally available service locator
    /// for device behaviours, implemented in parts of the vendor assembly that
    /// do not have access to them.
    /// </summary>
    public class DevicesBehaviourSpecifier : ISpecifiesDevicesBehaviour
    {
        private ISpecifiesDevicesBehaviour specifier;

        private DevicesBehaviourSpecifier()
        {
        }

        /// <summary>
        /// Lazy makes the first access build the single instance once, even when several threads
        /// race to read Instance.
        /// </summary>
        private static readonly Lazy<DevicesBehaviourSpecifier> instance = new Lazy<DevicesBehaviourSpecifier>(() => new DevicesBehaviourSpecifier());
        
        public static DevicesBehaviourSpecifier Instance
        {
            get { return instance.Value; }
        }

        public void RegisterSpecifier(ISpecifiesDevicesBehaviour specifier)
        {
            // Only one specifier may ever be registered; a second call fails the assertion.
            PriroraAssert.Assert(this.specifier == null, "Provider already set.");
            this.specifier = specifier;
        }

        public bool AllowsOfflineChanges
        {
            // Reads false until a specifier is registered, so callers see offline changes as
            // disallowed by default.
            get { return specifier != null && specifier.AllowsOfflineChanges; }
        }


    }
}
