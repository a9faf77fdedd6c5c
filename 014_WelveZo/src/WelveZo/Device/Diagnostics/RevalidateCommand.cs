/*
 * Adds a REVALIDATE console command. It takes the IxsaRio devices from the registry, optionally
 * narrowed by a name fragment. For each one it invalidates the state, asks it to validate again
 * and prints progress and any failure.
 */
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.WelveZo.Device;
using DeviceRegistry = PRIRORA.WelveZo.Device.DeviceRegistry;
using PRIRORA.WelveZo.Diagnostics;
using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;

namespace WelveZo.Device.Diagnostics
{
    /// <summary>
    /// Forces devices to re-validate.
    /// </summary>
    [Export(typeof(Command))]
    internal sealed class RevalidateCommand : Command
    {
        private const string DeviceNameArgument = "device name";
        public RevalidateCommand() { }

        public override CmdBase BuildCmd
        {
            get
            {
                return new Cmd("REVALIDATE"
                    , "Revalidates device(s) by requesting a bulk status update."
                    , Revalidate
                    , new OptionalArgument(DeviceNameArgument, "Device name fragment to filter results by (case insensitive).")
                );
            }
        }

        void Revalidate(UserArgumentValues args)
        {
            var filter = new NameFilter();
            var e = DeviceRegistry.Instance.AllDevices.OfType<IxsaRio>();
            // The out argument writes the fragment straight into the filter's field, which is
            // where Matches reads it. Without the argument, every registered IxsaRio device is
            // revalidated.
            if (args.GetValueForArgument(DeviceNameArgument, out filter.nameFragment)) { e = e.Where(filter.Matches).ToArray(); }
            foreach (var d in e)
            {
                d.TraceSource.TraceEvent(TraceEventType.Warning, 0, "Revalidating via command line.");
                System.Console.WriteLine("Revalidating {0}.", d);
                var state = d.State;
                // Validate(false) runs only when Invalidate succeeded, so each device reports at
                // most one failure line.
                if (false == state.Invalidate()) { System.Console.WriteLine("Failed to invalidate {0}.", d); }
                else if (false == state.Validate(false)) { System.Console.WriteLine("Failed to validate {0}.", d); }
            }
        }

        private sealed class NameFilter
        {
            public string nameFragment;

            /// <summary>
            /// The match ignores case and looks for the fragment anywhere in the name. For example,
            /// "amp" matches a device named "Stage-AMP-2".
            /// </summary>
            internal bool Matches(IxsaRio d) { return d.Name.IndexOf(this.nameFragment, StringComparison.OrdinalIgnoreCase) >= 0; }
        }
    }
}
