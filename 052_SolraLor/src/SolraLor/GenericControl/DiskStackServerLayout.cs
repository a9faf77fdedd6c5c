/*
 * DiskType that shifts its value handling by an offset taken from a
 * StubAttributeServerLayout<double> source. RemoveActivator subscribes to the source. Each change
 * copies the new value, re-prepares and triggers a refresh. CollatePrepareData adds the offset to
 * the prepared ranges. ListPartition subtracts it from the incoming counter, and TestTextFile adds
 * it to the trigger and counter values. All of these hold offsetLock, so each call sees one offset
 * value throughout.
 */
using System;

using GenericFunction;

using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
    internal sealed class DiskStackServerLayout : DiskType
    {
        /// <summary>
        /// Guards offset between the change handler and the overrides, which may run on different
        /// threads.
        /// </summary>
        private readonly object offsetLock = new object();
        private double offset;

        public DiskStackServerLayout(FunctionId nextPropStore, DisplayAs syncObjectCache, String[] activeManager,
            AssistantQueue wrapperDisposed, double firstName)
            : base(nextPropStore, syncObjectCache, activeManager, wrapperDisposed, false, ScaleType.Linear, firstName,
                DisplayUnits.Scaled)
        {
        }

        public double Offset
        {
            get => offset;
            private set => offset = value;
        }

        public void RemoveActivator(StubAttributeServerLayout<double> nextPropStore)
        {
            // Until the first event fires, Offset stays 0.0 and all shifts are no-ops.
            nextPropStore.syncObjectEnabled += OnOffsetSourceChanged;
        }

        private void OnOffsetSourceChanged(object sender, EventArgs e)
        {
            // The handler expects the sender to be the StubAttributeServerLayout<double> source;
            // any other sender gives null here.
            StubAttributeServerLayout<double> offsetSource = sender as StubAttributeServerLayout<double>;

            lock (offsetLock)
            {
                Offset = offsetSource.BatchBuild;

                // Re-preparing under the lock makes CollatePrepareData apply the new offset.
                PrepareAgainNoDisplay();
                DeleteReference.QuoteMethod();
            }
        }

        protected override void CollatePrepareData()
        {
            base.CollatePrepareData();

            // Only real-valued prepare data is shifted; other kinds keep the base result.
            RealPrepareEventArgs args = PrepareData as RealPrepareEventArgs;

            if (args == null)
            {
                return;
            }

            lock (offsetLock)
            {
                // All four bounds move together, e.g. a scaled range 0 to 100 with offset 5
                // becomes 5 to 105.
                args.ScaledMax += Offset;
                args.ScaledMin += Offset;
                args.TravelMax += Offset;
                args.TravelMin += Offset;
            }
        }

        public override ValueEventArgs ListPartition(ValueEventArgs nextPropStore, ValueEventArgs syncObjectCache, ValueEventArgs activeManager,
            out bool wrapperDisposed)
        {
            ValueEventArgs res;
            lock (offsetLock)
            {
                // Requires the counter value to be a RealValueEventArgs.
                RealValueEventArgs counterValue = activeManager as RealValueEventArgs;
                // With Offset 2.5 and counter 10, the base sees 7.5.
                RealValueEventArgs newCounterValue = new RealValueEventArgs(counterValue.RealValue - Offset);

                // The base call stays inside the lock so Offset cannot change mid-computation.
                res = base.ListPartition(nextPropStore, syncObjectCache, newCounterValue, out wrapperDisposed);
            }
            return res;
        }

        public override ValueEventArgs TestTextFile(ValueEventArgs nextPropStore, ValueEventArgs syncObjectCache, ValueEventArgs activeManager)
        {
            ValueEventArgs res;
            lock (offsetLock)
            {
                RealValueEventArgs savedTrgCounter = nextPropStore as RealValueEventArgs;
                // With Offset 2.5 and trigger 4, the base sees 6.5; a counter of 10 likewise
                // becomes 12.5.
                RealValueEventArgs shiftedTrgCounter = new RealValueEventArgs(savedTrgCounter.RealValue + Offset);

                RealValueEventArgs newCounterValue = activeManager as RealValueEventArgs;
                RealValueEventArgs shiftedCounterValue = new RealValueEventArgs(newCounterValue.RealValue + Offset);
                res = base.TestTextFile(shiftedTrgCounter, syncObjectCache, shiftedCounterValue);
            }
            return res;
        }
    }
}
