/*
 * Adds a SYNC console command. SelectDevices builds a lazy sequence of registry devices,
 * optionally narrowed by name. Synchronise keeps only those whose synchroniser reports them out of
 * sync and asks each to synchronise, printing every attempt and any failure.
 */
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.WelveZo.Device;
using DeviceRegistry = PRIRORA.WelveZo.Device.DeviceRegistry;
using PRIRORA.WelveZo.Diagnostics;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;

namespace WelveZo.Device.Diagnostics
{
    /// <summary>
    /// Pushes out setup parameter states to out-of-sync devices.
    /// </summary>
    [Export(typeof(Command))]
    internal sealed class SynchroniseCommand : Command
    {
        private const string DeviceNameArgument = "deviceName";
        public SynchroniseCommand() { }

        public override CmdBase BuildCmd
        {
            get
            {
                return new Cmd("SYNC"
                    , "Attempts to synchronise devices by pushing out any unsynchronised parameter states."
                    , Execute
                    , new OptionalArgument(DeviceNameArgument, "Full or partial name of the device(s) to be synchronised; omit to target all known devices.")
                );
            }
        }

        void Execute(UserArgumentValues args)
        {
            Synchronise(SelectDevices(args));
        }

        IEnumerable<IxsaRio> SelectDevices(UserArgumentValues args)
        {
            var filter = new NameFilter();
            // The query stays lazy and is only enumerated when Synchronise turns it into an array.
            var e = DeviceRegistry.Instance.AllDevices.OfType<IxsaRio>().AsEnumerable<IxsaRio>();
            // The out argument stores the fragment in the filter field that Matches later reads.
            // With no argument, all devices stay candidates.
            if (args.GetValueForArgument(DeviceNameArgument, out filter.nameFragment))
            {
                e = e.Where(filter.Matches);
            }
            return e;
        }

        static void Synchronise(IEnumerable<IxsaRio> candidates)
        {
            // The ToArray snapshot lets the empty case be reported once, before any device is
            // touched, and fixes the set of devices that the loop works on.
            var devices = candidates.Where(e => ! e.Synchroniser.IsSynchronised).ToArray();
            if (devices.Length == 0) { System.Console.WriteLine("No devices to synchronise."); return; }
            foreach (var d in devices)
            {
                d.TraceSource.TraceEvent(TraceEventType.Warning, 0, "Synchronising via command line.");
                // The name and context string is built once and used in both the progress message
                // and the failure message.
                var n = string.Format("{0} ({1})", d.Name, d.Context);
                System.Console.WriteLine("Synchronising {0}.", n);
                if (false == d.Synchroniser.Synchronise()) { System.Console.WriteLine("Failed to synchronise {0}.", n); }
            }
        }

        private sealed class NameFilter
        {
            public string nameFragment;

            /// <summary>
            /// String.Contains is case-sensitive here, unlike the revalidate filter. For example,
            /// "Amp" matches "Amp1" but not "amp1".
            /// </summary>
            internal bool Matches(IxsaRio d) { return d.Name.Contains(this.nameFragment); }
        }
    }
}
