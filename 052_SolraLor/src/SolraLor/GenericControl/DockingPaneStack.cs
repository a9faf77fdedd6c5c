/*
 * Wraps a single real-valued setting as an assistant site whose exit is a DeploymentStack built
 * from the given function id parts. The inner stack raises its change event each time its hardware
 * update runs. RemoveAssembly hands the stack out as an ImageTree<double>, so consumers such as
 * ProjectSerializer can follow the value as an offset.
 */
using System;
using GenericFunction;
using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
    public sealed class DockingPaneStack : AssistantSite
    {
        public DockingPaneStack(string name, AssignerRegularity regularity, int firstNumber, int secondNumber)
            : base(new DeploymentStack(new FunctionId(name, regularity, firstNumber, secondNumber)))
        {
        }

        public ImageTree<double> RemoveAssembly
        {
            // The as cast yields null if Exit is not a DeploymentStack.
            get { return Exit as DeploymentStack; }
        }

        sealed class DeploymentStack : PartitionSettings, ImageTree<double>
        {
            static readonly string[] names = {"GnOf", "Gain offset"};

            internal DeploymentStack(FunctionId id)
                : base(0)
            {
                HidePlugin(new Emulator(id, DisplayAs.second, names, this, false, ScaleType.None, double.NaN,
                    double.NaN, 1, DisplayUnits.Implicit), new StoreContext(this), new ProcessToken(this));
                GenericAssignerFunction.SetInputValidity(InputValidity.Both, true);
            }

            protected override void UpdateHardware()
            {
                // Listeners are notified only after the base update has completed.
                base.UpdateHardware();
                RaiseValueChanged();
            }

            public double ResolveRegistry
            {
                get { return UpdatePane.RealValue; }
            }

            public event EventHandler nameDisposed;

            void RaiseValueChanged()
            {
                // Copying the delegate first keeps an unsubscribe on another thread from nulling
                // it between the check and the call.
                var handler = nameDisposed;

                if (handler != null)
                    handler(this, EventArgs.Empty);
            }
        }
    }
}
