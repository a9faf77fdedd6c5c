/*
 * Exports a MEF part, shared within a container, that holds one NetTable and one lock object; both
 * are created once with the part and never replaced.
 */
using PRIRORA.SolraLor;
using System.ComponentModel.Composition;

namespace SolraLor
{
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.Shared)]
    [Export]
    internal sealed class ViewSettingsConditionInfo
    {
        public ViewSettingsConditionInfo()
        {
        }

        public NetTable Table
        {
            get { return m_network; }
        }
        private readonly NetTable m_network = new NetTable();

        public object Lock
        {
            get { return m_lock; }
        }
        private readonly object m_lock = new object();
    }
}
