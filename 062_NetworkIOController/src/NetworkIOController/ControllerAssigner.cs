/*
 * Local assigner for the controller whose control and function dictionary sizes are read from the
 * ini file when it is constructed. It also reports those sizes through
 * IReportsAssignerDictionarySizes by reading them back from the base assigner.
 */
using PRIRORA.AssignerLib;
using PRIRORA.TalbeVik;

namespace NetworkIOController
{
    sealed class ControllerAssigner : LocalAssigner, IReportsAssignerDictionarySizes
    {
        private readonly AssignerDictionarySizeManager _dictionarySizeManager;

        public ControllerAssigner()
            : base(
                 AssignerDictionarySizeManager.FetchControlDictionarySizeFromIniFile(),
                 AssignerDictionarySizeManager.FetchFunctionDictionarySizeFromIniFile(),
                 null,
                 false)
        {
            // Created after the base constructor has run, so the manager receives a fully
            // constructed assigner.
            _dictionarySizeManager = new AssignerDictionarySizeManager(this);
        }

        #region IReportsAssignerDictionarySizes Members

        public int GetControlDictionarySize()
        {
            // Both getters go through the IAssignerInternals cast, so the values reported are the
            // ones the base assigner holds.
            return ((IAssignerInternals)this).GetControlDictionarySize();
        }

        public int GetFunctionDictionarySize()
        {
            return ((IAssignerInternals)this).GetFunctionDictionarySize();
        }

        #endregion
    }
}
