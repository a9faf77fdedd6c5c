#region Using Directives
using PRIRORA.NetworkTypes;
using PRIRORA.GenericFunctionLib;
#endregion


namespace PRIRORA.SolraLor.GenericControl
{
    // ReSharper disable InconsistentNaming
    internal sealed class ReferenceEventArgsEditorSerializer : GainParameterControlRealGenericFunction
    // ReSharper restore InconsistentNaming
    {
        #region Constants
        // The matching default double value for the displayed value of 0
        private const double ZeroOffset = 0.5;
        // The captions for the function
        private static readonly string[] AssignerCaption = { "Gain", "Analogue Gain" };
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
// ReSharper disable UnitTestsUnbypassedProductionField
        public ReferenceEventArgsEditorSerializer(FunctionId parentUri, AutoSection autoSection)
            : base(0.0)
// ReSharper restore UnitTestsUnbypassedProductionField
        {
            // The assigner shifts the displayed gain by 0.5, so a stored value of 0.0 appears as
            // 0.5.
            SetFunctions(new SelectionHelperEditorSerializer(parentUri, DisplayAs.DisplayDecibelsWithTouchClip, AssignerCaption,
                                       this, ZeroOffset),
                                       CopyOptions(autoSection), // Storage
                                       CheckPath()); // Grouping
        }
        /// <summary>
        /// With AutoSection.None the gain is not stored; otherwise it uses offset snapshot storage
        /// for that section.
        /// </summary>
        private GenericStorage CopyOptions(AutoSection autoSection)
        {
            return autoSection == AutoSection.NotSet ?
            (GenericStorage)new NoGenericStorage(this) : new OffsetRealSnapshotStorageGenericStorage(this, autoSection, false);
        }

        private LinkToMasterSlaveGenericGrouping CheckPath()
        {
            return new LinkToMasterSlaveGenericGrouping(this);
        }
    }
}
