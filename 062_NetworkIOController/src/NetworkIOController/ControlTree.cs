/*
 * Assigner for the NetworkIOController server location. Its control and function dictionary sizes
 * are read from the ini file at construction. It reports its live sizes through
 * IReportsAssignerDictionarySizes to an AssignerDictionarySizeManager that it creates with itself.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.TalbeVik;
using PRIRORA.AssignerLib;
using Assigner = PRIRORA.AssignerLib.Assigner;

namespace NetworkIOController
{
    internal sealed class ControlTree : Assigner, IReportsAssignerDictionarySizes
    {
        #region Constructors: public

        public ControlTree() :
            base(ServerLocation.NetworkIOController,
                 AssignerDictionarySizeManager.FetchControlDictionarySizeFromIniFile(),
                 AssignerDictionarySizeManager.FetchFunctionDictionarySizeFromIniFile(),
                 null)
        {
            // The manager receives this only after the base constructor has run with the ini
            // sizes.
            m_assignerDictSizeManager = new AssignerDictionarySizeManager(this);
        }

        #endregion //Constructors

        #region Implementation

        /// <summary>
        /// The explicit interface members forward to the base class methods of the same name.
        /// </summary>
        int IReportsAssignerDictionarySizes.GetControlDictionarySize()
        {
            return base.GetControlDictionarySize();
        }

        int IReportsAssignerDictionarySizes.GetFunctionDictionarySize()
        {
            return base.GetFunctionDictionarySize();
        }

        #endregion //Implementation

        #region Fields

        private readonly AssignerDictionarySizeManager m_assignerDictSizeManager;

        #endregion //Fields
    }
}
