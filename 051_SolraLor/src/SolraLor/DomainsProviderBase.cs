using System.ComponentModel.Composition;
using PRIRORA.SolraLor.Domains;

namespace SolraLor
{
    /// <summary>
    /// Provides a base class for the providers of domains registered with the imported <see cref="DomainsManager"/>.
    /// </summary>
    internal abstract class DomainsProviderBase : IPartImportsSatisfiedNotification
    {
        private DomainsManager _domainsManager;

        /// <summary>
        /// Set by MEF composition, so it is null until imports are satisfied. Derived classes rely
        /// on this being done first.
        /// </summary>
        [Import]
        protected DomainsManager DomainsManager
        {
            get { return _domainsManager; }
            set { _domainsManager = value; }
        }

        /// <summary>
        /// Override point for work that needs DomainsManager; derived overrides call the base
        /// first.
        /// </summary>
        public virtual void OnImportsSatisfied()
        {
        }
    }
}
