using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.UIFramework.Assigner
{
    /// <summary>
    /// Hands on each version list its function displays.
    /// </summary>
    public class VersionListAssignerControlViewModel : AssignerControlViewModel
    {
        public event EventHandler<VersionListValueEventArgs> ReceivedVersions;

        protected override void HandleDisplay(ValueEventArgs e)
        {
            if (e is VersionListValueEventArgs versions) ReceivedVersions?.Invoke(this, versions);
        }
    }
}
