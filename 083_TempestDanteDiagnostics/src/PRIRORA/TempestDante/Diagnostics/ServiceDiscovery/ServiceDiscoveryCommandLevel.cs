/*
 * Groups the INVoke, STArt and STOp commands under a ServiceDiscovery command level. The
 * constructor builds the level once per instance, and CmdLevel exposes it so a parent level can
 * add it.
 */
using PRIRORA.CmdInterp;
using TempestDante.Diagnostics;

namespace PRIRORA.TempestDante.Diagnostics.ServiceDiscovery
{
    public class ServiceDiscoveryCommandLevel
    {
        readonly CmdLevel m_cmdLevel = new CmdLevel("ServiceDiscovery", "DNS-SD Diagnostics");

        public ServiceDiscoveryCommandLevel()
        {
            m_cmdLevel.AddCmd(new InvokeCmd().CreateCmd());
            m_cmdLevel.AddCmd(new StartCmd().CreateCmd());
            m_cmdLevel.AddCmd(new StopCmd().CreateCmd());
        }

        public CmdLevel CmdLevel => m_cmdLevel;
    }
}
