using System.ComponentModel.Composition;

using PRIRORA.SolraLor.Domains;


namespace SolraLor
{
    /// <summary>
    /// This class provides default functionality for standard necessary methods for classes that derive from it.
    /// </summary>
    internal abstract class FormSettingsRegistryTree : IPartImportsSatisfiedNotification
    {
        //
        // Constructors
        //
        protected FormSettingsRegistryTree()
        { }

        //
        // Properties
        //
        [Import]
        protected DomainsManager DomainsManager { get; set; }

        // IPartImportsSatisfiedNotification //

        public virtual void OnImportsSatisfied() {}
    }
}
