/*
 * Defines the "SUPportedCLaSsifications" command, which takes no arguments and lists every
 * classification supported by the global Dante device driver factory. Each entry is printed on one
 * line as the quoted name of its key, followed by "=" and the Namespace of its value.
 */
using System.ComponentModel.Composition;
using PRIRORA.CmdInterp;
using NetworkTypes.IODevice;
using TempestDante.IODevice.Construction;
using TempestDante.IODevice.Diagnostics;

#pragma warning disable CS1591

namespace TempestDante.IODevice
{
    [Export(typeof (IDeviceCommand))]
    sealed internal class SolutionHelper
        : IDeviceCommand
    {
        public CmdBase BuildCmd()
        {
            return new Cmd(
                            "SUPportedCLaSsifications",
                            "Print information about supported dante device classifications.",
                            PrintSupportedClassifications);
        }

        private void PrintSupportedClassifications(UserArgumentValues arguments)
        {
            foreach (var classification in GlobalDanteDeviceDriversFactory.Instance.SupportedClassifications)
            {
                System.Console.WriteLine("\"{0}\" = {1}", classification.Key.Name, classification.Value.Namespace);
            }
        }
    }
}
