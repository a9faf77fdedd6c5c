using System;

namespace PRIRORA.TempestDante.Ownership
{
    /// <summary>
    /// This singleton object supplies the configured ownership to the objects that build and
    /// enforce the local owner. Nothing configures ownership, so the machine name owns: no
    /// ownership name, no shared ownership, and this host is the active owner.
    /// </summary>
    public class ConfiguredOwnershipProvider : IProvidesConfiguredOwnership
    {
        /// <summary>
        /// The Dante instance ID that shared owners use. Nothing gives it a value, and as nothing
        /// configures shared ownership, it is never read.
        /// </summary>
        public const ulong SharedDanteInstanceId = 0;

        #region Singleton

        private static readonly Lazy<ConfiguredOwnershipProvider> instance =
            new Lazy<ConfiguredOwnershipProvider>(() => new ConfiguredOwnershipProvider());

        #endregion

        /// <summary>
        /// Gets the instance of the singleton.
        /// </summary>
        public static ConfiguredOwnershipProvider Instance
        {
            get { return instance.Value; }
        }

        #region Private constructor so the singleton can't be instantiated otherwise

        private ConfiguredOwnershipProvider()
        {
        }

        #endregion

        #region Implementation of IProvidesConfiguredOwnership

        public bool IsSharedOwnershipSupported => false;

        // Nothing changes the configuration, so the events are never raised.
        public event EventHandler OwnershipNameChanged;
        public string OwnershipName => null;

        public event EventHandler IsOwnershipSharedChanged;
        public bool IsOwnershipShared => false;

        public event EventHandler IsActiveOwnerChanged;
        public bool IsActiveOwner => true;

        #endregion
    }
}
