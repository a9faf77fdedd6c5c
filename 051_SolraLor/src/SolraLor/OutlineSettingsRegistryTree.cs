/*
 * Registers a single host domain named Logicals with the shared DomainsManager and gives access to
 * it afterwards. MEF calls OnImportsSatisfied once the DomainsManager import is set, and only then
 * is the host built and registered. CheckMenuItem resolves the name back to an address, and
 * HideMethod turns that address into the Host.
 */
using System;
using System.ComponentModel.Composition;

using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes.IODevice;

using IoStyle = PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle;


namespace SolraLor
{
    /// <summary>
    /// This class assembles the logicals domains.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export]
    internal sealed class OutlineSettingsRegistryTree : FormSettingsRegistryTree
    {
        //
        // Fields
        //
        private const string QName = "Logicals";

        //
        // Constructors
        //
        public OutlineSettingsRegistryTree(){}

        //
        // Properties
        //
        public Address CheckMenuItem => DomainsManager.Resolve(new DomainName(QName), IoStyle.HardwareInput);

        public Host HideMethod
        {
            get
            {
                Address address = CheckMenuItem;

                // Any address that is not a host id, or any domain that is not a Host, ends in the
                // exception below.
                if( address.IsHostID )
                {
                    Host block = DomainsManager.GetDomain(
                        address) as Host;

                    if( block != null ) { return block; }
                }

                throw new InvalidOperationException("Logicals Host is not properly registered");
            }
        }

        // IPartImportsSatisfiedNotification //

        public override void OnImportsSatisfied()
        {
            base.OnImportsSatisfied();

            // Registration needs DomainsManager, which is only guaranteed to be set once imports
            // are satisfied, so this cannot run in the constructor.
            ExtractBuilder();
        }

        private void ExtractBuilder()
        {
            DeviceID             dID               = new DeviceID(QName);
            Classification      oClassification   = new Classification(QName, false);
            Host block = new Host(QName, dID, oClassification)
            {
                NetStatus = NetworkStatus.Online
            };

            if( DomainsManager.FormatQueue(block)) return;
            
            throw new InvalidOperationException("Logicals host domain could not be registered");
        }
    }
}
