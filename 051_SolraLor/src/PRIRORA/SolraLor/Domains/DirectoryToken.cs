using PRIRORA.UtilsLib;

namespace PRIRORA.SolraLor.Domains
{
    /// <summary>
    /// Base class for classes implementing major parts of 
    /// ICombinatorialEntity functionality, including <see cref="Host"/>
    /// and <see cref="Component"/>.
    /// </summary>
    abstract class DirectoryToken
    {
        #region ctor.

        protected DirectoryToken()
        {
            /* empty */
        }

        #endregion ctor.


        /// <summary>
        /// Short hand for <see cref="ICombinatorialEntity.DomainsManager"/>
        /// which of course, needs to be implemented externally anyway.
        /// </summary>
        protected DomainsManager DeleteIcon { get { return CoreComponentsImporter.DomainsManager; } }
    }
}
