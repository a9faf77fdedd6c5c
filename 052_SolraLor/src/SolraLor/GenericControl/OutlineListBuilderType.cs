/*
 * Gain offset control shown as a persistent virtual slider in percent, with input always accepted.
 * Through `IOffsetsValue<double>` it exposes its current real value as `Offset`. After each
 * hardware update it raises `OffsetChanged`, so listeners can read the new offset.
 */
using System;
using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.SolraLor.GenericControl;

namespace SolraLor.GenericControl
{
    internal sealed class OutlineListBuilderType : GainParameterControlRealGenericFunction, IOffsetsValue<double>
    {
        #region  Names

        private static readonly string[] Names = new string[] {"GnOf", "Gain offset"};

        #endregion

        #region  Constructors

        public OutlineListBuilderType(FunctionId functionId)
            : base(default(double))
        {
            // Set up values
            SetFunctions(
                new KnobGenericAssignerFunction(
                  functionId,
                  PRIRORA.NetworkTypes.DisplayAs.Persistent | PRIRORA.NetworkTypes.DisplayAs.VirtualSlider,
                  OutlineListBuilderType.Names,
                  this,
                  false,
				  PRIRORA.NetworkTypes.ScaleType.Linear,
				  double.NaN,
				  double.NaN,
				  1d,
                  PRIRORA.NetworkTypes.DisplayUnits.Percent
                ),
                new NoGenericStorage(this),
                new LinkToMasterSlaveGenericGrouping(this)
              );

            ((AssignerFunction)GenericAssignerFunction).SetInputValidity(PRIRORA.NetworkTypes.InputValidity.Always, true); 
        }

        #endregion

        #region  Overrides

        protected override void UpdateHardware()
        {
            // The event fires only after the base update has finished.
            base.UpdateHardware();

            OnOffsetChanged();
        }

        #endregion
        #region  IOffsetsValue

        /// <summary>
        /// Read live on each access, with no cached copy.
        /// </summary>
        public double Offset => CurrentRealValue.RealValue;

        public event EventHandler OffsetChanged;

        private void OnOffsetChanged()
        {
            // Copying the delegate first keeps the null check and the call on the same handler
            // list, even if a subscriber leaves in between.
            var handler = OffsetChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        #endregion
    }
}
