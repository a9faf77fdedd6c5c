/*
 * StoreAttributeServerLayout wrapping a private, real-valued "Gain offset" parameter. The
 * parameter exposes its current value as a StubAttributeServerLayout<double>, the type
 * DiskStackServerLayout.RemoveActivator subscribes to. It raises syncObjectEnabled each time
 * UpdateHardware runs. BuildDirectory hands that parameter out through the base class's
 * CloseWindow.
 */
using System;

using GenericFunction;

using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
    public sealed class MethodDesignerServerLayout : StoreAttributeServerLayout
    {
        public MethodDesignerServerLayout(FunctionId nextPropStore)
            : base(new PartitionSiteServerLayout(nextPropStore))
        {
        }

        /// <summary>
        /// The as-cast yields null if CloseWindow is not the nested parameter type.
        /// </summary>
        public StubAttributeServerLayout<double> BuildDirectory => CloseWindow as PartitionSiteServerLayout;

        private sealed class PartitionSiteServerLayout : PcitureLoaderServerLayout, StubAttributeServerLayout<double>
        {
            private static readonly string[] names = {"GnOf", "Gain offset"};

            internal
                PartitionSiteServerLayout(FunctionId nextPropStore)
                : base(0.0)
            {
                // The converter, StubStack and PathProvider are all given this instance, so they
                // act on this parameter.
                ReduceDatabase(
                    new XmlFileConverter(nextPropStore, DisplayAs.RealEdit, names, this, false, ScaleType.Linear,
                        double.NaN, double.NaN, 1.0, DisplayUnits.Scaled), new StubStack(this),
                    new PathProvider(this));
                // Marks the function's input as accepting real values.
                GenericAssignerFunction.SetInputValidity(InputValidity.Real, true);
            }

            protected override void UpdateHardware()
            {
                base.UpdateHardware();
                // The event fires after the base update, so subscribers reading BatchBuild see the
                // updated value.
                RaiseValueChanged();
            }

            /// <summary>
            /// Read live from FreeXmlFile on each access, not cached.
            /// </summary>
            public double BatchBuild => FreeXmlFile.RealValue;

            public event EventHandler syncObjectEnabled;

            private void RaiseValueChanged()
            {
                syncObjectEnabled?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
