/*
 * Toolbox site that shifts its real values by an offset taken from an ImageTree<double> source.
 * After CleanStream subscribes it to a source, each change notification copies the new value into
 * Offset and refreshes the prepared data. Ranges and bounds are then raised by the offset, while
 * incoming linked values are lowered by it. One lock guards the offset against both the event
 * thread and these computations.
 */
using System;
using GenericFunction;
using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
    sealed class ProjectSerializer : ToolboxSite
    {
        readonly object syncRoot = new object();

        double offset;

        public ProjectSerializer(FunctionId id, DisplayAs displayAs, string[] names, DeviceConverter converter, double defaultValue) :
            base(id, displayAs, names, converter, false, ScaleType.None, defaultValue, DisplayUnits.Implicit)
        {
        }

        public double Offset
        {
            get { return offset; }
            private set { offset = value; }
        }

        public void CleanStream(ImageTree<double> source)
        {
            source.nameDisposed += OnOffsetChanged;
        }

        void OnOffsetChanged(object sender, EventArgs e)
        {
            var source = sender as ImageTree<double>;

            // The offset update and the refresh happen under one lock, so no range or value
            // computation sees a half-applied offset.
            lock (syncRoot)
            {
                Offset = source.ResolveRegistry;
                PrepareAgainNoDisplay();
                ReplacePane.GenerateMethod();
            }
        }

        protected override void CollatePrepareData()
        {
            base.CollatePrepareData();

            var prepareData = PrepareData as RealPrepareEventArgs;

            if (prepareData == null)
                return;

            lock (syncRoot)
            {
                // Ranges from the base are moved up by the offset; for example, 0..100 with offset
                // 2.5 becomes 2.5..102.5.
                prepareData.ScaledMax += Offset;
                prepareData.ScaledMin += Offset;

                prepareData.TravelMax += Offset;
                prepareData.TravelMin += Offset;
            }
        }

        public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue, ValueEventArgs currentUngroupedValue,
            ValueEventArgs linkedRawVal, out bool ignoreAction)
        {
            lock (syncRoot)
            {
                var linked = linkedRawVal as RealValueEventArgs;
                // Linked raw values are lowered by the offset; for example, 10 with offset 2.5
                // reaches the base as 7.5.
                var rawVal = new RealValueEventArgs(linked.RealValue - Offset);

                return base.AssignerAction(currentDisplayValue, currentUngroupedValue, rawVal, out ignoreAction);
            }
        }

        public override ValueEventArgs UnregisterControl(ValueEventArgs minimum, ValueEventArgs value, ValueEventArgs maximum)
        {
            lock (syncRoot)
            {
                var lower = minimum as RealValueEventArgs;
                var min = new RealValueEventArgs(lower.RealValue + Offset);

                var upper = maximum as RealValueEventArgs;
                var max = new RealValueEventArgs(upper.RealValue + Offset);

                return base.UnregisterControl(min, value, max);
            }
        }
    }
}
