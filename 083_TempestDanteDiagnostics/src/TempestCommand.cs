/*
 * Exported to MEF as a shared ICommand, this class builds the Tempest command level. The importing
 * constructor takes EnvironmentCommand from the container and adds its ENVironment command, then
 * the ServiceDiscovery sublevel. AddToLevel attaches this whole level as a child of the level it
 * receives.
 */
using System.ComponentModel.Composition;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics;
using PRIRORA.TempestDante;
using PRIRORA.TempestDante.Diagnostics.ServiceDiscovery;
using PRIRORA.UtilsLib;

namespace TempestDante.Diagnostics
{
    [Export(typeof(ICommand))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class TempestCommand : ICommand
    {
        readonly CmdLevel m_cmdLevel = new CmdLevel("Tempest", "Tempest-based Dante diagnostics.");
        [ImportingConstructor]
        TempestCommand(EnvironmentCommand environmentCommand)
        {
            m_cmdLevel.AddCmd(environmentCommand.CreateCmd());
            m_cmdLevel.AddCmd(new ServiceDiscoveryCommandLevel().CmdLevel);
        }

        public CmdLevel CmdLevel
        {
            get
            {
                PriroraAssert.Assert(m_cmdLevel != null);
                return m_cmdLevel;
            }
        }

        void ICommand.AddToLevel(CmdLevel level)
        {
            level.AddCmd(m_cmdLevel);
        }
    }
}
