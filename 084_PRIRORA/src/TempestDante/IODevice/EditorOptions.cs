/*
 * Provides the Dante editor environment as a shared MEF part, and the first construction registers
 * the only instance while any second construction throws. It supplies a node filter that admits
 * only Dante-enabled devices, gates metering on both a configuration flag and the base switch, and
 * exposes the ConMon client from DanteAPI. When that client changes, each imported registrar is
 * unregistered from the current client and ClientAvailable is raised if a client exists. The
 * event's handler list is updated without locks.
 */
namespace TempestDante.IODevice
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Threading;

    using DanteFacade.Browsing;

    using PRIRORA.DanteDotNet;
    using PRIRORA.DanteDotNet.ConMon;

    using PRIRORA.TempestDante;
    using PRIRORA.TempestDante.IODevice;

    using PRIRORA.UtilsLib;

#pragma warning disable CA1001 // Types that own disposable fields should be disposable

    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(TempestDanteEnvironment))]
    internal sealed class EditorOptions : TempestDanteEnvironment, IProvidesConMonClient
#pragma warning restore CA1001 // Types that own disposable fields should be disposable
    {
        [Import]
        private DialogEventArgs networkActivityHandler;

        [ImportMany]
        private IEnumerable<PackageHelper> networkTypeRegistrars;

        /// <summary>
        /// Set once by the constructor under InitialisationSyncObject; Instance asserts that it has
        /// been set.
        /// </summary>
        private static EditorOptions instance;

        private EventHandler managerInitialised;

        /// <summary>
        /// Only nodes that are a Device with IsDanteEnabled true pass the filter; other types and
        /// null fail the pattern match.
        /// </summary>
        private readonly NodeFilterSpecification nodeFilterSpecification = new NodeFilterSpecification(
            new NodeFilter(n => n is Device device && device.IsDanteEnabled));

        private EditorOptions()
            : base(PRIRORA.TempestDante.Metering.MeteringServer.Instance)
        {
            // The lock makes the null check and the assignment one step, so two concurrent
            // constructions cannot both pass the check.
            lock (InitialisationSyncObject)
            {
                if (instance != null)
                {
                    throw new InvalidOperationException(GetType() + " has already been initialised");
                }

                instance = this;
            }
        }

        private static readonly object InitialisationSyncObject = new object();

        internal static EditorOptions Instance
        {
            get
            {
                lock (InitialisationSyncObject)
                {
                    PriroraAssert.Assert(instance != null, "TempestDanteEnvironment Instance used before construction.");

                    return instance;
                }
            }
        }

        /// <summary>
        /// Metering is on only when both the configuration and the base class allow it.
        /// </summary>
        public override bool MeteringIsEnabled =>
            EnvironmentConfigurationSpecifier.Instance.MeteringIsEnabled && base.MeteringIsEnabled;

        public override NodeFilterSpecification NodeFilters => nodeFilterSpecification;

        protected override IHandlesNetworkActivity NetworkActivityHandler => networkActivityHandler;

        protected override void HandleConMonClientChanged()
        {
            base.HandleConMonClientChanged();
            // Each registrar receives the current client, which may be null, and ClientAvailable
            // is raised only when it is not null.
            foreach (var deviceComponentManager in networkTypeRegistrars)
            {
                deviceComponentManager.UnregisterPane(DanteAPI.ConMonClient);
            }

            if (DanteAPI.ConMonClient != null)
            {
                OnClientAvailable();
            }
        }

        Client IProvidesConMonClient.Client => DanteAPI.ConMonClient;

        public event EventHandler ClientAvailable
        {
            add
            {
                // Compare-and-swap loop: the current delegate is read, combined with the new
                // handler, and stored only if the field still holds what was read. If another
                // thread changed it in the meantime, CompareExchange returns the newer value and
                // the loop retries from it.
                EventHandler initialisedNew;
                EventHandler initialisedOriginal = managerInitialised;
                do
                {
                    initialisedNew = initialisedOriginal;

                    EventHandler combination = (EventHandler)Delegate.Combine(initialisedNew, value);

                    initialisedOriginal = Interlocked.CompareExchange(ref managerInitialised, combination, initialisedNew);
                }
                while (initialisedOriginal != initialisedNew);
            }

            remove
            {
                // Same retry loop as add; removing a handler that is not in the list leaves the
                // list unchanged.
                EventHandler initialisedNew;
                EventHandler initialisedOriginal = managerInitialised;
                do
                {
                    initialisedNew = initialisedOriginal;

                    EventHandler combination = (EventHandler)Delegate.Remove(initialisedNew, value);

                    initialisedOriginal = Interlocked.CompareExchange(ref managerInitialised, combination, initialisedNew);
                }
                while (initialisedOriginal != initialisedNew);
            }
        }

        private void OnClientAvailable()
        {
            // The null-conditional call reads the field once, and with no subscribers nothing is
            // raised.
            managerInitialised?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Availability comes from ConMonClientExists rather than from a null check on the Client
        /// property.
        /// </summary>
        bool IProvidesConMonClient.ClientIsAvailable => DanteAPI.ConMonClientExists;
    }
}
