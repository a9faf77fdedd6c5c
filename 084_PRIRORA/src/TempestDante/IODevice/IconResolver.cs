using System;
using System.Diagnostics;
using DanteDotNet.Browsing;
using DanteDotNet.ConMon;
using DanteFacade.ConMon;
using Severity;
using UtilsLib;
using UtilsLib.Composition;

namespace TempestDante.IODevice
{
    /// <summary>
    /// Wraps a ChannelsSubscriber for one ChannelType, turning a device name into a
    /// SubscriptionRequest for subscribing or unsubscribing, and traces each change. Dispose clears
    /// the subscriber reference and sets a flag; after that, both public calls throw
    /// ObjectDisposedException before touching the subscriber. Local cleanup happens only on
    /// managed disposal and only once, while the base disposal runs on every call because it sits
    /// in a finally block.
    /// </summary>
    internal class IconResolver : DisposableObject
    {
        private ChannelsSubscriber subscriber;
        private readonly ChannelType channelType;
        /// <summary>
        /// The field is volatile, so a flag set by Dispose on one thread is read fresh by
        /// ThrowIfDisposed on another thread.
        /// </summary>
        private volatile bool disposed;

        public IconResolver(ChannelsSubscriber subscriber, ChannelType channelType)
        {
            this.subscriber = subscriber;
            this.channelType = channelType;
        }


        private static readonly TraceSource trace = new SeverityTraceSource(
            "TempestDante.IODevice.DeviceSubscriber");


        /// <summary>
        /// Each call builds a new request. Subscribe and Unsubscribe for the same name both get a
        /// request built from the same channel type and device name.
        /// </summary>
        private SubscriptionRequest CreateRequest(string deviceName)
        {
            return new SubscriptionRequest(channelType, deviceName);
        }

        public void FormatGroup(string deviceName)
        {
            ThrowIfDisposed();

            trace
                .TraceEvent(TraceEventType.Information,
                    0,
                    @"Configuring {0} subscription for {1}.",
                    channelType,
                    deviceName);

            subscriber.Subscribe(CreateRequest(deviceName));
        }

        public void DisposeMenu(string deviceName)
        {
            ThrowIfDisposed();

            trace
                .TraceEvent(TraceEventType.Information, 
                    0, 
                    "Deconfiguring {0} subscription for {1}.",
                    channelType,
                    deviceName);

            subscriber.Unsubscribe(CreateRequest(deviceName));
        }

        protected override void Dispose(bool canDisposeManagedResources)
        {
            try
            {
                // A finalizer-path call (false) or a repeated Dispose skips the local cleanup, but
                // the finally block still reaches the base class.
                if (!canDisposeManagedResources || disposed)
                    return;

                subscriber = null;

                disposed = true;
            }
            finally
            {
                base.Dispose(canDisposeManagedResources);
            }
        }

        [DebuggerStepThrough]
        private void ThrowIfDisposed()
        {
            if (disposed)
                throw new ObjectDisposedException( typeof(SafeDirectoryCatalog).ToString() );
        }
    }
}
