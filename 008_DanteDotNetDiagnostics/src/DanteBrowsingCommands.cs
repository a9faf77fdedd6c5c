/*
 * Groups the five browsing commands under a "Browsing" sub-level, built once in the constructor.
 * The class is exported through MEF as an ICommand so a composition container can find it.
 * AddToLevel attaches the prebuilt sub-level to whatever parent level it is given.
 */
using System.ComponentModel.Composition;
using PRIRORA.CmdInterp;

namespace DanteDotNet.Diagnostics
{
    [Export(typeof(PRIRORA.DanteDotNet.Diagnostics.ICommand))]
    internal sealed class DanteBrowsingCommands : PRIRORA.DanteDotNet.Diagnostics.ICommand
    {
        private readonly CmdLevel browsingSubLevel;

        public DanteBrowsingCommands()
        {
            browsingSubLevel = new CmdLevel("Browsing", "Browsing commands");

            browsingSubLevel.AddCmd(new BrowsingDevicesCommand().Cmd);
            browsingSubLevel.AddCmd(new BrowsingRediscoverCommand().Cmd);
            browsingSubLevel.AddCmd(new BrowsingRestartCommand().Cmd);
            browsingSubLevel.AddCmd(new BrowsingSdpsCommand().Cmd);
            browsingSubLevel.AddCmd(new BrowsingSummaryCommand().Cmd);
        }

        public void AddToLevel(CmdLevel level)
        {
            // Adds the whole sub-level as a single entry, so its commands are reached through
            // "Browsing".
            level.AddCmd(browsingSubLevel);
        }
    }
}
