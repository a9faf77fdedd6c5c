/*
 * Shifts a linear control's limits and values by an offset read from an OutlineList<double>
 * source. Once CleanConfig subscribes to the source, each userDataInitialized event copies the
 * source's InsertConnection into Offset and reprocesses the control. CollatePrepareData adds
 * Offset to the scaled and travel limits, AssignerAction removes it from incoming raw values, and
 * TestDirectory adds it to the read index and mapeX before the base logic runs. One lock guards
 * Offset across the handler and these calculations.
 */
using System;
using GenericFunction;
using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
    /// <summary>
    /// GainOffset
    /// </summary>
    internal sealed class Outline : OptionsTree
    {
        #region Fields


        /// <summary>
        /// Guards Offset so the event handler cannot change it halfway through a calculation that
        /// reads it several times.
        /// </summary>
        private readonly object lockObject = new object();

        private double memorizedGainDifferenceMap;

        #endregion Fields

        #region Constructors

        public Outline(FunctionId usbId, DisplayAs displayMode, string[] serverNameStringSetChoiceMap,
                        StoreProvider createStatusMap, double rangeLocalHubChoiceMap)
            : base(usbId, displayMode, serverNameStringSetChoiceMap, createStatusMap, false, ScaleType.Linear,
                    rangeLocalHubChoiceMap, DisplayUnits.Default)
        {
        }

        #endregion Constructors

        #region Properties

        public double Offset
        {
            get { return memorizedGainDifferenceMap; }
            private set { memorizedGainDifferenceMap = value; }
        }

        #endregion Properties

        #region Methods


        /// <summary>
        /// Each call adds one more subscription; calling it twice for the same source makes
        /// AttachMenu run twice per event.
        /// </summary>
        public void CleanConfig(OutlineList<double> device)
        {
            device.userDataInitialized += AttachMenu;
        }


        private void AttachMenu(object sender, EventArgs e)
        {
            var device = sender as OutlineList<double>;
            lock (lockObject)
            {
                Offset = device.InsertConnection;
                // Runs under the lock, and since C# locks are reentrant, a nested lock on this
                // object from the same thread does not block.
                PrepareAgainNoDisplay();
                SplitDomain.ChangeSelection();
            }
        }

        protected override void CollatePrepareData()
        {
            base.CollatePrepareData();
            var prepareData = PrepareData as RealPrepareEventArgs;
            if (prepareData == null)
                return;

            lock (lockObject)
            {
                // All four limits move by the same amount, so the range width is unchanged; with
                // ScaledMax 10, ScaledMin 0 and Offset 2.5 the range becomes 2.5 to 12.5.
                prepareData.ScaledMax = prepareData.ScaledMax + Offset;
                prepareData.ScaledMin = prepareData.ScaledMin + Offset;
                prepareData.TravelMax = prepareData.TravelMax + Offset;
                prepareData.TravelMin = prepareData.TravelMin + Offset;
            }
        }


        public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue,
                                                ValueEventArgs currentUngroupedValue,
                                                ValueEventArgs linkedRawVal,
                                                out bool ignoreAction)
        {
            lock (lockObject)
            {
                var value = linkedRawVal as RealValueEventArgs;
                // Undoes the shift from CollatePrepareData: a raw 12.5 with Offset 2.5 reaches the
                // base class as 10.
                var rawVal = new RealValueEventArgs(value.RealValue - Offset);
                return base.AssignerAction(currentDisplayValue, currentUngroupedValue, rawVal,
                                                out ignoreAction);
            }
        }


        public override ValueEventArgs TestDirectory(ValueEventArgs readIndex,
                                               ValueEventArgs mapsX, ValueEventArgs mapeX)
        {
            lock (lockObject)
            {
                var readIndexAsValue = readIndex as RealValueEventArgs;
                // Only readIndex and mapeX are shifted; mapsX passes through unchanged.
                var readIndexWithOffset = new RealValueEventArgs(readIndexAsValue.RealValue + Offset);

                var mapeXAdValue = mapeX as RealValueEventArgs;
                var mapeXWithOffset = new RealValueEventArgs(mapeXAdValue.RealValue + Offset);

                return base.TestDirectory(readIndexWithOffset, mapsX, mapeXWithOffset);
            }
        }

        #endregion Methods
    }
}
