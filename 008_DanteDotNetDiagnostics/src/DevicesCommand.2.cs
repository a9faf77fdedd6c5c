/*
 * Prints the devices known to the shared diagnostic browser, numbered from one, and shows only
 * Dante-enabled devices unless the all switch is given.
 */
namespace DanteDotNet.Diagnostics
{
    using System;
    using System.ComponentModel.Composition;
    using System.Linq;
    using PRIRORA.CmdInterp;
    using DanteFacade.Browsing;
    using PRIRORA.DanteDotNet.Diagnostics.Browsing;

    [Export(typeof(Command))]
    internal class DevicesCommand : Command
    {
        [Import]
        private DiagnosticBrowser diagnosticBrowser;

        public override Cmd Cmd
        {
            get
            {
                return new Cmd(
                    "Devices",
                    "Print information about devices discovered on the Dante network",
                    PrintDevices,
                    new SwitchArgument('a', "all", "All devices (not just Dante-enabled)"));
            }
        }

        private void PrintDevices(UserArgumentValues arguments)
        {
            Device[] devices = diagnosticBrowser.Browser.AllDevices.ToArray();
            // Example: with three devices found, two of them Dante-enabled, and no switch, this
            // prints "Num devices: 2" followed by entries 1 and 2.
            if (!arguments.ArgumentIsPresent("all"))
            {
                devices = devices.Where(IsDanteEnabled).ToArray();
            }

            Console.WriteLine("Num devices: " + devices.Length);
            // Numbering starts at one and is applied after filtering, so the listed indices run
            // without gaps.
            int index = 1;
            foreach (Device device in devices)
            {
                Console.WriteLine("{0}: {1}", index, device);
                index++;
            }
        }

        private static bool IsDanteEnabled(Device device)
        {
            return device.IsDanteEnabled;
        }
    }
}
