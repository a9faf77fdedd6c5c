/*
 * An assigner for the NetworkIOUpdater server location. Its control and function dictionary sizes
 * are read from the ini file when it is constructed. The explicit IReportsAssignerDictionarySizes
 * methods forward to the base class getters.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.TalbeVik;

namespace NetworkIOUpdater
{
    sealed class TempestAssigner : Assigner, IReportsAssignerDictionarySizes {
        private readonly AssignerDictionarySizeManager currentManager;
        #region Constructors
        public TempestAssigner()
            : base(ServerLocation.NetworkIOUpdater, 
                AssignerDictionarySizeManager.FetchControlDictionarySizeFromIniFile(), 
                AssignerDictionarySizeManager.FetchFunctionDictionarySizeFromIniFile()) {
            // Built only after the base constructor has received both ini-file sizes, and given
            // this instance as its argument.
            currentManager = new AssignerDictionarySizeManager(this);
        }
        #endregion

        #region Methods
        int IReportsAssignerDictionarySizes.GetControlDictionarySize() {
            return GetControlDictionarySize();
        }

        int IReportsAssignerDictionarySizes.GetFunctionDictionarySize() {
            return GetFunctionDictionarySize();
        }
        #endregion

    } // TempestAssigner class
} // NetworkIOUpdater namespace
