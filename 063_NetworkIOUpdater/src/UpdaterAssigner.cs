/*
 * A LocalAssigner whose control and function dictionary sizes are read from the ini file at
 * construction and reported through IReportsAssignerDictionarySizes.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.TalbeVik;


namespace NetworkIOUpdater
{
    sealed class UpdaterAssigner : LocalAssigner, IReportsAssignerDictionarySizes
    {
        private readonly AssignerDictionarySizeManager m_dictionarySizeManager;

        public UpdaterAssigner()
            : base(AssignerDictionarySizeManager.FetchControlDictionarySizeFromIniFile(),
                   AssignerDictionarySizeManager.FetchFunctionDictionarySizeFromIniFile(),
                   null)
        {
            // Created after the base constructor has finished, with this assigner passed in.
            m_dictionarySizeManager = new AssignerDictionarySizeManager(this);
        }

        #region IReportsAssignerDictionarySizes Members

        int IReportsAssignerDictionarySizes.GetControlDictionarySize()
        {
            // Both explicit members forward to the IAssignerInternals implementation that this
            // class inherits.
            return ((IAssignerInternals)this).GetControlDictionarySize();
        }

        int IReportsAssignerDictionarySizes.GetFunctionDictionarySize()
        {
            return ((IAssignerInternals)this).GetFunctionDictionarySize();
        }

        #endregion
    }
}
