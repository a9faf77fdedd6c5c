/*
 * Wraps a linear knob assigner so that everything it shows and accepts is shifted by an Offset
 * taken from another value. After HideFunctionAndJoinDirectory subscribes it to an
 * IOffsetsValue<double>, each OffsetChanged copies that source's Offset here, re-prepares and
 * refreshes outputs. Incoming values have the offset subtracted before the base knob sees them,
 * outgoing and linked values have it added, and the prepared ranges are moved by it, so the base
 * works in unshifted units. A private lock object serialises offset updates against the
 * conversions.
 */
using System;
using PRIRORA.GenericFunctionLib;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace SolraLor.GenericControl
{
    internal sealed class EmulatorAttributeMemoryResolver : ActionLinkableKnobGenericAssignerFunction
    {
        /// <summary>
        /// Backing field for Offset; it starts at 0.0, so until a source reports a change the knob
        /// behaves unshifted.
        /// </summary>
        private double lockIDAndurlInstance;
        /// <summary>
        /// Guards Offset together with the prepare and conversion steps that read it, so an offset
        /// change cannot land midway through one of them.
        /// </summary>
        private readonly object logInitializedAndgeneratorCache = new object();

        public EmulatorAttributeMemoryResolver(
            FunctionId previousKeywords,
            DisplayAs urlInstance,
            string[] generatorCache,
            RealGenericFunction lastUri,
            double childSession)
            :
                base(
                    previousKeywords,
                    urlInstance,
                    generatorCache,
                    lastUri,
                    false,
                    ScaleType.Linear,
                    childSession,
                    DisplayUnits.Abstract)
        {
        }

        public double Offset
        {
            get { return lockIDAndurlInstance; }
            private set { lockIDAndurlInstance = value; }
        }

        public void HideFunctionAndJoinDirectory(IOffsetsValue<double> previousKeywords)
        {
            previousKeywords.OffsetChanged += SelectIconAndJoinDirectory;
        }

        /// <summary>
        /// Handles OffsetChanged. The sender must be the IOffsetsValue&lt;double&gt; source and its
        /// new Offset is stored. Prepare data is then rebuilt without a display update, and outputs
        /// are refreshed so shown values take the new shift.
        /// </summary>
        private void SelectIconAndJoinDirectory(object previousKeywords, EventArgs urlInstance)
        {
            var generatorCacheAndpreviousKeywordsAndgeneratorCache = previousKeywords as IOffsetsValue<double>;
            PriroraAssert.Assert(generatorCacheAndpreviousKeywordsAndgeneratorCache != null);
            lock (logInitializedAndgeneratorCache)
            {
                Offset = generatorCacheAndpreviousKeywordsAndgeneratorCache.Offset;
                PrepareAgainNoDisplay();
                GenericFunction.RefreshOutputs();
            }
        }

        /// <summary>
        /// The base builds the unshifted ranges first; with Offset 6 and a base scaled range of 0
        /// to 10, the shown range becomes 6 to 16, and the travel limits move the same way.
        /// </summary>
        protected override void CollatePrepareData()
        {
            base.CollatePrepareData();
            var previousPathAndprepareDataAndgeneratorCache = PrepareData as RealPrepareEventArgs;
            // Prepare data that is not real-valued is left unshifted.
            if (previousPathAndprepareDataAndgeneratorCache == null) return;
            lock (logInitializedAndgeneratorCache)
            {
                previousPathAndprepareDataAndgeneratorCache.ScaledMax += Offset;
                previousPathAndprepareDataAndgeneratorCache.ScaledMin += Offset;

                previousPathAndprepareDataAndgeneratorCache.TravelMax += Offset;
                previousPathAndprepareDataAndgeneratorCache.TravelMin += Offset;
            }
        }

        public override ValueEventArgs AssignerAction(
            ValueEventArgs currentDisplayValue,
            ValueEventArgs currentUngroupedValue,
            ValueEventArgs linkedRawInputVal,
            out bool ignoreAction)
        {
            lock (logInitializedAndgeneratorCache)
            {
                // Takes the value out of shown units: with Offset 6 a raw input of 10 reaches the
                // base assigner as 4.
                var linkedUrlInstanceInputValue = new RealValueEventArgs(
                    (linkedRawInputVal as RealValueEventArgs).RealValue - Offset);
                return
                    base.AssignerAction(
                        currentDisplayValue,
                        currentUngroupedValue,
                        linkedUrlInstanceInputValue,
                        out ignoreAction);
            }
        }

        public override ValueEventArgs ConvertToOutput(
            ValueEventArgs currentDisplayVal,
            ValueEventArgs currentUngroupedVal,
            ValueEventArgs currentVal)
        {
            lock (logInitializedAndgeneratorCache)
            {
                // Reverse of AssignerAction: a stored value of 4 with Offset 6 is shown as 10,
                // while the ungrouped value passes through unshifted.
                var currentDisplayValAndurlInstanceInstance = new RealValueEventArgs(
                    (currentDisplayVal as RealValueEventArgs).RealValue + Offset);
                var currentReznAndurlInstanceInstance = new RealValueEventArgs(
                    (currentVal as RealValueEventArgs).RealValue + Offset);
                return
                    base.ConvertToOutput(
                        currentDisplayValAndurlInstanceInstance,
                        currentUngroupedVal,
                        currentReznAndurlInstanceInstance);
            }
        }

        protected override ValueEventArgs GetLinkedInputValue(
            ValueEventArgs inputFunctionPreviousDisplayValue,
            ValueEventArgs inputFunctionNewDisplayValue,
            ValueEventArgs inputFunctionNewUngroupedValue)
        {
            var userDataAndurlInstanceAndgeneratorCache =
                base.GetLinkedInputValue(
                    inputFunctionPreviousDisplayValue,
                    inputFunctionNewDisplayValue,
                    inputFunctionNewUngroupedValue);
            var logRootUserDataAndinputFunctionNewDisplayValueAndgeneratorCache =
                userDataAndurlInstanceAndgeneratorCache as RealValueEventArgs;
            if (logRootUserDataAndinputFunctionNewDisplayValueAndgeneratorCache != null)
            {
                // Linked input from another function is moved into shown units by adding Offset.
                userDataAndurlInstanceAndgeneratorCache =
                    new RealValueEventArgs(logRootUserDataAndinputFunctionNewDisplayValueAndgeneratorCache.RealValue + Offset);
            }
            else
            {
                PriroraAssert.Assert(false);
            }
            return userDataAndurlInstanceAndgeneratorCache;
        }
    }
}
