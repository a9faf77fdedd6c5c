/*
 * Gain display function whose range and values are shifted by an offset taken from a linked double
 * source. ResolveAspectAndTestStream subscribes to the source's previousMessage event. Each change
 * copies TestMemory into Offset and prepares again. CollatePrepareData adds Offset to the scaled
 * and travel limits. ReplaceAddin adds it to the minimum and the value, and ClearDrive subtracts
 * it before the base conversion. All of these run under syncRoot.
 */
using System;
using GenericFunction;
using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
    /// <summary>
    /// A gain display function whose range and values are shifted by an offset
    /// taken from a linked value source.
    /// </summary>
    internal sealed class ServerInvokerRegistryTree : OutlineLoaderRegistryTree
    {
        private double offset;
        /// <summary>
        /// Guards Offset so that an offset change from the source's event cannot interleave with a
        /// prepare or a value conversion that reads it.
        /// </summary>
        private readonly object syncRoot = new object();

        public ServerInvokerRegistryTree(FunctionId id, DisplayAs displayAs,
                                        string[] names, ToolboxTableRegistryTree owner,
                                        double increment)
                                        : base(id, displayAs, names, owner, false,
                                                ScaleType.Linear, increment, DisplayUnits.SystemCindex)
        {}

        public double Offset
        {
            get { return offset; }
            private set { offset = value; }
        }

        public void ResolveAspectAndTestStream(PcitureSiteRegistryTree<double> source)
        {
            source.previousMessage += OnSourceChanged;
        }

        private void OnSourceChanged(object sender, EventArgs e)
        {
            PcitureSiteRegistryTree<double> source = sender as PcitureSiteRegistryTree<double>;
            lock (syncRoot)
            {
                Offset = source.TestMemory;
                // Preparing again makes CollatePrepareData run with the new offset, so the shifted
                // limits are published. HideConnection is then called on OpenToolbarAndTestStream.
                PrepareAgainNoDisplay();
                OpenToolbarAndTestStream.HideConnection();
            }
        }

        protected override void CollatePrepareData()
        {
            base.CollatePrepareData();
            var pe = PrepareData as RealPrepareEventArgs;
            // Only real-valued prepare data carries limits to shift. Any other kind is left as the
            // base built it.
            if (pe == null) return;

            lock (syncRoot)
            {
                pe.ScaledMax += Offset;
                pe.ScaledMin += Offset;
                pe.TravelMax += Offset;
                pe.TravelMin += Offset;
            }
        }

        public override ValueEventArgs ClearDrive(ValueEventArgs minimum, ValueEventArgs maximum,
                                                        ValueEventArgs value, out bool updateHardware)
        {
            lock (syncRoot)
            {
                var realValue = value as RealValueEventArgs;
                // This undoes the shift added in ReplaceAddin. With Offset 6, a displayed value of
                // 10 reaches the base as 4.
                var adjusted = new RealValueEventArgs(realValue.RealValue - Offset);
                return base.ClearDrive(minimum, maximum, adjusted, out updateHardware);
            }
        }

        public override ValueEventArgs ReplaceAddin(ValueEventArgs minimum, ValueEventArgs maximum,
                                                        ValueEventArgs value)
        {
            lock (syncRoot)
            {
                var realMinimum = minimum as RealValueEventArgs;
                // With Offset 6, a minimum of -10 and a value of 4 reach the base as -4 and 10.
                // The maximum is passed on unshifted.
                var adjustedMinimum = new RealValueEventArgs(realMinimum.RealValue + Offset);

                var realValue = value as RealValueEventArgs;
                var adjustedValue = new RealValueEventArgs(realValue.RealValue + Offset);
                return base.ReplaceAddin(adjustedMinimum, maximum, adjustedValue);
            }
        }
    }
}
