/*
 * Requests firmware updates through the assigner framework. The constructor wires a version-list
 * control whose received versions refill a DanteVersionDataCache. ConfigureAssignerControls
 * assigns a DoUpdate control at the location returned for the "DanteUpdate" function and loads
 * further components there. DoUpdate sends a firmware revision through that control, so
 * ConfigureAssignerControls must run first. In design mode no list control is created and DoUpdate
 * returns at once.
 */
using System;
using DanteUpdateClient;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.UIFramework.Assigner.Versioning;
using PRIRORA.UIFramework.Assignment;
using PRIRORA.AssignerLib;
using PRIRORA.UtilsLib.Platform;

namespace PRIRORA.DanteUpdateClient
{
    [ScopeRegularity(AssignerRegularity.PerAssigner)]
    [ScopeNamePrefix("DanteUpdate")]
    public sealed class DanteUpdater : Updater
    {
        private readonly IProvidesFunctionsLocation functionsLocationProvider;

        public DanteUpdater(IProvidesFunctionsLocation functionsLocationProvider)
            : base(new DanteVersionDataCache())
        {
            this.functionsLocationProvider = functionsLocationProvider;
            // In design mode VersionListControl stays null, which is why Dispose checks it.
            if (ProcessUtil.IsInDesignMode)
                return;

            VersionListControl = new VersionListAssignerControlViewModel();
            VersionListControl.ReceivedVersions += OnReceivedVersions;
        }

        public override Type VersionedComponentType
        {
            get
            {
                return typeof(VersionedComponent);
            }
        }

        [AssignableControl("VersionsList", "DanteVersions")]
        public VersionListAssignerControlViewModel VersionListControl
        {
            private set;
            get;
        }

        private DoUpdateAssignerControl DoUpdateAssignerControl
        {
            set;
            get;
        }

        private DanteVersionDataCache VersionCache
        {
            get
            {
                // The cast relies on the constructor having passed a DanteVersionDataCache to the
                // base.
                return VersionDataCache as DanteVersionDataCache;
            }
        }

        protected override void ConfigureAssignerControls()
        {
            DoUpdateAssignerControl = new DoUpdateAssignerControl("DoUpdate", 0, ProgressHandler);
            FunctionId localFunctionId = new FunctionId("DanteUpdate", AssignerRegularity.PerAssigner, 0, 0);
            AssignerFunctionLocation localAssignerFunctionLocation = functionsLocationProvider.GetFunctionsLocation(localFunctionId);
            Assigner.TheAssigner.AssignById(DoUpdateAssignerControl, localFunctionId, localAssignerFunctionLocation);
            // Assigns this updater's components at the same location as DoUpdate; both helpers are
            // disposed once assignment ends.
            using (Loader loader = new Loader(this, localAssignerFunctionLocation))
            {
                using (ComponentAssigner localComponentAssigner = new ComponentAssigner(loader, false))
                {
                    localComponentAssigner.AssignComponents();
                }
            }
        }

        public override void DoUpdate(VersionedComponentSpecifier specifier)
        {
            if (ProcessUtil.IsInDesignMode)
                return;

            int firmwareRev;
            int serverRev;
            int controlRev;
            // Stops when the specifier yields no revisions; only the firmware revision is used
            // below.
            if (!VersionDataTable.GetSpecifiers(specifier, out firmwareRev, out serverRev, out controlRev))
                return;

            // Sends a one-entry list marked "Update" whose revision is cast to ushort, so 70000
            // becomes 4464.
            DoUpdateAssignerControl.Send(
                new VersionListValueEventArgs(new VersionData[] {
                    new VersionData(string.Empty, string.Empty, string.Empty, string.Empty, true, "Update", (ushort)firmwareRev, 0, 0)
                })
                );
        }

        private void OnReceivedVersions(object sender, VersionListValueEventArgs e)
        {
            // Swaps in the whole received list, which triggers the cache's change notification.
            VersionCache.SetVersions(e.Versions);
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                // Unsubscribes only on explicit disposal, and base disposal runs even if this
                // throws.
                if (disposing && VersionListControl != null)
                {
                    VersionListControl.ReceivedVersions -= OnReceivedVersions;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    }
}
