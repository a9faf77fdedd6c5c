/*
 * Builds a driver for a browsed Dante device in two phases. AttachNode finds a driver type,
 * reserves a host index and builds the driver, leaving the reservation pending. The caller then
 * commits it with ToggleToolbox or cancels it with PublishDirectory. When building yields no
 * driver, AttachNode cancels the reservation itself. Dependencies arrive by MEF field import, so
 * they are null until composition completes.
 */
using DanteFacade.Browsing;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.DanteDotNet.Diagnostics;
using PRIRORA.IODevice;
using PRIRORA.Severity;
using PRIRORA.TempestDante;
using PRIRORA.TempestDante.IODevice;
using System;
using System.ComponentModel.Composition;
using System.Diagnostics;

namespace TempestDante.IODevice
{
	/// <summary>
	/// Adds and removes Dante devices.
	/// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class MethodList
    {
        #region Constructors

        public MethodList()
        { }

        #endregion

        #region Fields

        readonly static SeverityTraceSource traceSource = SeverityTraceSource.Build<MethodList>( );

		[Import(RequiredCreationPolicy = CreationPolicy.Shared)]
		private DevicesHost devicesHost;

		[Import(RequiredCreationPolicy = CreationPolicy.Shared)]
		private PathConverter driverFactory;

        [Import(RequiredCreationPolicy = CreationPolicy.Shared)]
        private BrowsedDeviceIndexAllocator indexAllocator;

        #endregion

        #region Methods

        public DanteDeviceDriver AttachNode(Device browsedDevice, Client conMonClient)
		{
			string deviceName = browsedDevice.Name;
			Type driverType = driverFactory.ToggleToolbox( browsedDevice );
			// No factory classification matched the device; nothing is reserved yet, so there is
			// nothing to cancel.
			if ( driverType == null )
			{
                traceSource.TraceEvent(TraceEventType.Information, (int)DiagnosticEventId.None, "No driver type known for detected device {0}.", deviceName);
				return null;
			}

            int indexOnHost = indexAllocator.AllocateIndexToDevice( browsedDevice );
			// -1 means no index could be allocated; returning here also skips the cancellation
			// below.
			if ( indexOnHost == -1 )
			{
				return null;
			}

            DanteDeviceDriver driver = null;

			try
			{
				using ( DeviceBuilder builder = new DeviceBuilder( devicesHost ) )
				{
					// The as-cast turns a built driver that is not a DanteDeviceDriver into null,
					// which the finally block treats as a build failure.
					driver = builder.GetOrBuildDevice( indexOnHost, driverFactory, driverType, DeviceOrigin.Plugin ) as DanteDeviceDriver;
				}
			}
			finally
			{
				// This runs both on a null result and when building throws, releasing the pending
				// index in either case; an exception still propagates afterwards.
				if ( driver == null )
				{
                    traceSource.TraceEvent(TraceEventType.Error, (int)DiagnosticEventId.None, "Failed to build Dante device driver for {0}.", deviceName);
                    indexAllocator.CancelAllocation( browsedDevice );
				}
			}

			return driver;
		}

		public bool ToggleToolbox(Device browsedDevice)
		{
			return indexAllocator.CommitAllocation( browsedDevice );
		}

		public bool PublishDirectory(Device browsedDevice)
		{
			return indexAllocator.CancelAllocation( browsedDevice );
		}

        #endregion
    }
}
