using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.TempestUtils;

namespace PRIRORA.SolraLor.GenericControl
{
    // ReSharper disable InconsistentNaming
    internal sealed class DirectoryAttributeEditorSerializer : GainParameterControlRealGenericFunction
    // ReSharper restore InconsistentNaming
    {
        #region Constants
        private readonly static string[] AssignerCaption = new[] { "AcGn", "Achieved Gain" };
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
// ReSharper disable UnitTestsUnbypassedProductionField
		public DirectoryAttributeEditorSerializer(FunctionId parentUri) : base(DisconnectComponent())
// ReSharper restore UnitTestsUnbypassedProductionField
        {
            // The function that converts a raw input value to an output value (ie Value=xxx:units -> 0..1)
// ReSharper disable UnitTestsUnbypassedProductionField
            SetFunctions(new KnobGenericAssignerFunction(parentUri, DisplayAs.DisplayDecibelsWithTouchClip,
                                                          AssignerCaption, this, false, ScaleType.NoModification,
                                                          double.NaN, double.NaN, 1.0, DisplayUnits.dBGain), // Assigner
                                  new NoGenericStorage(this), // Storage
				                  new LinkToMasterSlaveGenericGrouping(this)); // Grouping
// ReSharper restore UnitTestsUnbypassedProductionField
        }

        /// <summary>
        /// True when running on a console or pretending to be on one.
        /// </summary>
        internal static bool EditSolution
        {
            get
            {
                return (ProcessUtil.IsOnAConsole||ProcessUtil.PretendOnAConsole);
            }
        }

        /// <summary>
        /// Initial achieved gain: 100 on a console, 0 otherwise.
        /// </summary>
        private static double DisconnectComponent()
        {
            //this is moved out from static ctor for deterministic initialization order
            return EditSolution ? 100d : 0d;
        }
    }
}
