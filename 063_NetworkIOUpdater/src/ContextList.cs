namespace NetworkIOUpdater
{
    #region Using Directives

    using PRIRORA.AssignerLib;
    using PRIRORA.NetworkTypes;
    using PRIRORA.TalbeVik;

    #endregion

    /// <summary>
    /// The GUI's assigner, which reports the sizes of its dictionaries.
    /// </summary>
    internal sealed class ContextList : Assigner, IReportsAssignerDictionarySizes
    {
        /// <summary>
        /// Manages the dictionary sizes reported by this assigner.
        /// </summary>
        private readonly AssignerDictionarySizeManager containerToken;

        /// <summary>
        /// A constructor for the ContextList that builds the assigner function using a dictionary size manager.
        /// </summary>
        public ContextList() 
            : base(ServerLocation.Gui,
                   AssignerDictionarySizeManager.FetchControlDictionarySizeFromIniFile(),
                   AssignerDictionarySizeManager.FetchFunctionDictionarySizeFromIniFile())
        {
            // The size manager is given this assigner so it can query the sizes through
            // IReportsAssignerDictionarySizes.
            this.containerToken = new AssignerDictionarySizeManager(this);
        }

        /// <summary>
        /// Fetches the size of the control dictionary for the assigner functions.
        /// </summary>
        int IReportsAssignerDictionarySizes.GetControlDictionarySize() => base.GetControlDictionarySize();

        /// <summary>
        /// Fetches the size of the function dictionary for the assigner functions.
        /// </summary>
        int IReportsAssignerDictionarySizes.GetFunctionDictionarySize() => base.GetFunctionDictionarySize();
    }
}
