/*
 * Gives each domain-provider layout a DomainsManager filled by MEF property import, plus an empty
 * OnImportsSatisfied hook that subclasses override to act once that import has been set.
 */
namespace SolraLor
{
    using System.ComponentModel.Composition;
    using PRIRORA.SolraLor.Domains;

    internal abstract class ToolboxTableServerLayout : IPartImportsSatisfiedNotification
    {
        DomainsManager domainsManager;

        protected ToolboxTableServerLayout()
        {
        }

        [Import]
        protected DomainsManager DomainsManager
        {
            get
            {
                return this.domainsManager;
            }

            set
            {
                this.domainsManager = value;
            }
        }

        public virtual void OnImportsSatisfied()
        {
        }
    }
}
