/*
 * A short-lived helper that subscribes or unsubscribes a browsed device on the Monitoring and
 * Status ConMon channels through a ClientSubscriptionsHandler. Callers create it, call
 * EnableProcess or ListDrive, then dispose it. After disposal the handler reference is dropped and
 * both methods throw ObjectDisposedException. Each call issues one request per channel, and each
 * request is keyed by the device name.
 */
using DanteFacade.ConMon;
using PRIRORA.DanteDotNet.Diagnostics;
using PRIRORA.Severity;
using PRIRORA.UtilsLib.Composition;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace TempestDante.IODevice
{
	internal class EmulatorSettings : EphemeralObject
	{
        readonly static SeverityTraceSource traceSource = SeverityTraceSource.Build<EmulatorSettings>( );

		/// <summary>
		/// Subscribing and unsubscribing both iterate this one array, so a channel added here
		/// changes both directions.
		/// </summary>
		private static readonly ChannelType[] theChannels = new ChannelType[]{ ChannelType.Monitoring, ChannelType.Status };

		public EmulatorSettings(ClientSubscriptionsHandler subscriptions)
		{
			this.subscriptions = subscriptions;
		}

		private static IEnumerable<SubscriptionRequest> GetSubscriptions(string deviceName)
		{
			// The Select is deferred, so each enumeration builds new requests, one per channel and
			// two in all here.
			return theChannels.Select(ch => new SubscriptionRequest(ch, deviceName));
		}

		public void EnableProcess(DanteFacade.Browsing.Device browsedDevice)
		{
            TestDockingPane();

            traceSource.TraceEvent(TraceEventType.Information, (int)DiagnosticEventId.None, "Configuring subscriptions for {0}.", browsedDevice.Name);

			foreach ( SubscriptionRequest request in GetSubscriptions( browsedDevice.Name ) )
			{
				subscriptions.RequestSubscribe( request );
			}
		}

        public void ListDrive(DanteFacade.Browsing.Device browsedDevice)
		{
            TestDockingPane();

            traceSource.TraceEvent(TraceEventType.Information, (int)DiagnosticEventId.None, "Deconfiguring subscriptions for {0}.", browsedDevice.Name);
			foreach ( SubscriptionRequest request in GetSubscriptions( browsedDevice.Name ) )
			{
				subscriptions.RequestUnsubscribe( request );
			}
		}

        #region Fields

		private DanteFacade.ConMon.ClientSubscriptionsHandler subscriptions;
		private volatile bool isDisposed;

        #endregion

        #region Methods

        protected override void Dispose( bool disposing )
        {
            try
            {
                // Repeat calls and calls from a finalizer skip the cleanup but still reach
                // base.Dispose in the finally.
                if (!disposing || isDisposed)
                {
                    return;
                }

				this.subscriptions = null;
				this.isDisposed = true;
            }
            finally
            {
                base.Dispose( disposing );
            }
        }
        #endregion

		#region Methods - Disposal Checking

		[System.Diagnostics.DebuggerStepThrough]
		private void TestDockingPane(  )
		{
			if ( this.isDisposed )
			{
				throw new ObjectDisposedException( typeof(SafeDirectoryCatalog).ToString( ) );
			}
		}

		#endregion
	}
}
