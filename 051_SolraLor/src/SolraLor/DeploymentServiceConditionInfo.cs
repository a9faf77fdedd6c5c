using System.ComponentModel.Composition;
using PRIRORA.SolraLor.Domains;

namespace SolraLor
{
    /// <summary>
    /// Convenience base class for IO domain deployment services which provides access to a domains manager when
    /// requested
    /// </summary>
    internal abstract class
        DeploymentServiceConditionInfo : IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// Stays null until MEF satisfies the import, so derived services must not touch
        /// DomainsManager in their constructors.
        /// </summary>
        private DomainsManager domainsManager;

        /// <summary>
        /// Convenience constructor
        /// </summary>
        protected DeploymentServiceConditionInfo()
        {
        }

        #region Imports

        /// <summary>
        /// Gets the IO domains manager imported by this service
        /// </summary>
        [Import]
        protected DomainsManager DomainsManager
        {
            get { return domainsManager; }
            set { domainsManager = value; }
        }

        /// <summary>
        /// Invoked when all imports have been satisfied allowing for safe initialization
        /// </summary>
        public virtual void OnImportsSatisfied()
        {
        }

        #endregion
    }
}
