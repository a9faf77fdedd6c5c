/*
 * Abstract base for IHasMutableData that leaves both the DataChanged flag and ResetDataChanged to
 * subclasses, which decide what counts as a change and how clearing it works.
 */
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Connections;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Hosts;
using PRIRORA.SolraLor.Networking.Diagnostics;
using PRIRORA.SolraLor.NetTableSwitch.Configuration;
using PRIRORA.SolraLor.Sessions;
using PRIRORA.SolraLor.UserMessaging;
using PRIRORA.SolraLor.WindowManagement;
using PRIRORA.Severity;
using PRIRORA.Utils;
using PRIRORA.Utils.Composition;

namespace SolraLor
{
    internal abstract class DialogLoaderConditionInfo : IHasMutableData
    {
        public abstract bool DataChanged { get; }
        public abstract void ResetDataChanged();
        /// <summary>
        /// Protected, so only subclasses construct it.
        /// </summary>
        protected DialogLoaderConditionInfo()
        {
        }
    }
}
