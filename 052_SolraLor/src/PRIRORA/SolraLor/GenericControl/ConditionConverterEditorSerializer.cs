#region Using Directives
using System;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
#endregion
namespace PRIRORA.SolraLor.GenericControl
{
    // ReSharper disable InconsistentNaming
    internal sealed class ConditionConverterEditorSerializer : GainParameterControlRealGenericFunction, IOffsetsValue<double>
    // ReSharper restore InconsistentNaming
    {
        #region Constants
        private readonly static string[] AssignerCaption = new[] { "GnOf", "Gain offset" };
        #endregion

        #region Events
        public event EventHandler OffsetChanged;
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
// ReSharper disable UnitTestsUnbypassedProductionField
        public ConditionConverterEditorSerializer(FunctionId parentUri)
            : base(0.0)
// ReSharper restore UnitTestsUnbypassedProductionField
        {
            // The function that converts a raw input value to an output value (ie Value=xxx:units -> 0..1)
            SetFunctions(
				                  new KnobGenericAssignerFunction(parentUri, DisplayAs.DisplayDecibelsWithTouchClip,
                                                          AssignerCaption, this, false, ScaleType.NoModification,
                                                          double.NaN, double.NaN, 1.0, DisplayUnits.dBGain), // Assigner
				                  new NoGenericStorage(this), // Storage
				                  new LinkToMasterSlaveGenericGrouping(this)); // Grouping

            // Set the capture to not present should always pass on to grouping
            GenericAssignerFunction.SetInputValidity(InputValidity.Real, true);
        }

        // ReSharper disable InconsistentNaming
        protected override void UpdateHardware()
        // ReSharper restore InconsistentNaming
        {
            // The base hardware update runs before listeners are told, so they read the value just
            // applied.
            base.UpdateHardware();
            // Notify the offset listeners
            ReplaceBitmap();
        }

        /// <summary>
        /// The offset is the function's current real value.
        /// </summary>
        public double Offset
        {
            get{ return CurrentRealValue.RealValue; }
        }

        private void ReplaceBitmap()
        {
            // The handler is copied to a local so an unsubscribe between the null test and the
            // call cannot cause a null reference.
            EventHandler handler = OffsetChanged;
            if(handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
