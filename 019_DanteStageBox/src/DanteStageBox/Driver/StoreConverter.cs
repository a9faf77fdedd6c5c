/*
 * Builds the STAGEbox command level. In HandleImportsSatisfied each imported ICommand, such as
 * AUTOGAIN and SHOWdevices, adds itself to the root level, and BuildCmd hands that level out.
 */
using System.ComponentModel.Composition;
using PRIRORA.CmdInterp;
using PRIRORA.DanteStageBox.Driver.Diagnostics;
using PRIRORA.TempestDante.IODevice.Diagnostics;
using PRIRORA.UtilsLib.Composition;

namespace DanteStageBox.Driver
{
    /// <summary>
    /// Command line commands that control the <see cref="DanteStageBox"/>s on the network.
    /// </summary>
    [Export(typeof(IDeviceCommand))]
    sealed class StoreConverter : InitComponentImporter<ICommand>, IDeviceCommand
    {
        readonly CmdLevel mRootLevel = new CmdLevel("STAGEbox", "Nimbus Network IO Stage Box commands.");

        protected override void HandleImportsSatisfied()
        {
            base.HandleImportsSatisfied();
            foreach (var command in Components)
                command.AddToLevel(mRootLevel);
        }

        /// <summary>
        /// Returns the same level object on every call, so commands added during import appear in
        /// it.
        /// </summary>
        public CmdBase BuildCmd() { return mRootLevel; }
    }
}
