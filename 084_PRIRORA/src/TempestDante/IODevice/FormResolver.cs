/*
 * Owns the shared "IODevice" command level and exports it both as an ICommand and under its own
 * type. Once composition has supplied the IDeviceCommand parts, each one builds a command that is
 * added to this level. AddToLevel nests the whole level under a parent. ReferenceQueue also
 * reaches the level through DetachEditor to add and remove per-device levels at runtime.
 */
using System.ComponentModel.Composition;
using DanteDotNet.Diagnostics;
using TempestDante.IODevice.Diagnostics;
using UtilsLib.Composition;

#pragma warning disable CS1591

namespace TempestDante.IODevice
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof (ICommand))]
    [Export]
    sealed internal class FormResolver
        : InitComponentImporter<IDeviceCommand>, ICommand
    {
        private readonly CmdInterp.CmdLevel commandLevel = new CmdInterp.CmdLevel(
            "IODevice",
            "Dante I/O Device diagnostics.");


        public CmdInterp.CmdLevel DetachEditor
        {
            get { return commandLevel; }
        }

        protected override void HandleImportsSatisfied()
        {
            base.HandleImportsSatisfied();

            // Each imported command contributes exactly one entry. The order of the entries
            // follows the order of Components.
            foreach (var command in Components)
            {
                commandLevel.AddCmd(command.BuildCmd());
            }
        }

        void ICommand.AddToLevel(CmdInterp.CmdLevel level)
        {
            level.AddCmd(commandLevel);
        }
    }
}
