/*
 * Gain control shown under the names "Gain" and "Analogue Gain" as a persistent virtual slider.
 * Its base starts at 0, while the slider assigner is given 0.5 as its default. Storage depends on
 * the auto section passed in, and grouping always links the control into master/slave groups.
 */
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.SolraLor.GenericControl;

namespace SolraLor.GenericControl
{
	internal sealed class BuilderManagerBuilderType : GainParameterControlRealGenericFunction
    {
        #region  Names

        private static readonly string[] Names = new string[] { "Gain", "Analogue Gain" };

        #endregion

        /// <summary>
        /// Passed only to the slider assigner; the base control's own initial value is
        /// `default(double)`, which is 0.
        /// </summary>
        private const double DefaultGainValue = 0.5;

        #region  Constructors

        public BuilderManagerBuilderType(FunctionId functionId, AutoSection autoSection)
            : base(default(double))
        {
            SetFunctions(
                new StreamSettingsBuilderType(
                    functionId,
                    PRIRORA.NetworkTypes.DisplayAs.Persistent | PRIRORA.NetworkTypes.DisplayAs.VirtualSlider,
                    BuilderManagerBuilderType.Names,
                    this,
                    DefaultGainValue
                ),
                CreateStorage(autoSection),
                CreateGrouping()
            );
        }

        #endregion

        private GenericStorage CreateStorage(AutoSection autoSection)
        {
            // `AutoSection.None` gives the control no stored state; any other section keeps an
            // offset real snapshot tied to that section.
            if (autoSection == AutoSection.None)
                return new NoGenericStorage(this);

            return new OffsetRealSnapshotStorageGenericStorage(this, autoSection);
        }

        private LinkToMasterSlaveGenericGrouping CreateGrouping()
        {
            return new LinkToMasterSlaveGenericGrouping(this);
        }
    }
}
