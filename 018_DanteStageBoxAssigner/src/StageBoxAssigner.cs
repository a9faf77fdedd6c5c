/*
 * Sets up a bootstrap component that MEF exports and builds from three shared imports, and that
 * monitors devices under the StageBox regularity. The registry and host go to the DevicesMonitor
 * base. The reporter feeds a DeviceRangeIndicesMonitor built with the same regularity and exposed
 * read-only.
 */
#region using

using System.ComponentModel.Composition;
using PRIRORA.SolraLor;
using PRIRORA.NetworkTypes;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics;
using PRIRORA.IODevice;
using PRIRORA.IODevice.GenericControl;
using PRIRORA.TempestDante;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Composition;

#endregion

namespace DanteStageBox.Assigner
{
    [Export(typeof(IServerBootstrapComponent))]
    internal sealed class StageBoxAssigner : DevicesMonitor, IServerBootstrapComponent
    {
        /// <summary>
        /// This one constant goes both to the base and to the indices monitor, so the two always
        /// use the same regularity.
        /// </summary>
        public const AssignerRegularity Regularity = AssignerRegularity.StageBox;

        private readonly DeviceRangeIndicesMonitor indicesMonitor;

        [ImportingConstructor]
        public StageBoxAssigner
            ([Import(RequiredCreationPolicy = CreationPolicy.Shared)] DeviceControlResources registry,
                [Import(RequiredCreationPolicy = CreationPolicy.Shared)] DevicesHost host,
                [Import(RequiredCreationPolicy = CreationPolicy.Shared)] AllocationReporter reporter)
            : base(registry, host, Regularity)
        {
            indicesMonitor = new DeviceRangeIndicesMonitor(Regularity, reporter);
        }

        public DeviceRangeIndicesMonitor IndicesMonitor => indicesMonitor;

    }
}
