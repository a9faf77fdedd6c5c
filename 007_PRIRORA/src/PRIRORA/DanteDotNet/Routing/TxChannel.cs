/*
 * Wraps a device-service TX channel handle so that there is one shared TxChannel object per
 * handle. GetOrBuild returns the registered instance or constructs a new one, and the private
 * constructor registers itself in a static dictionary under its handle. Dispose removes that
 * entry, so a later GetOrBuild for the same handle builds a fresh object. HostDevice resolves the
 * owning RoutingDevice from the handle on every access. The label request methods queue their work
 * on that device and return false when there is none.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

namespace PRIRORA.DanteDotNet.Routing
{
    using DanteFacade.Routing;

    public sealed class TxChannel : DanteFacade.Routing.TxChannel
    {

        // Construction (Private -- use GetOrBuild to create instances of this type)
        private TxChannel(nint txChannelHandle, TraceSource traceSource)
            : base(txChannelHandle, traceSource)
        {
            m_channelHandle = txChannelHandle;
            // GetOrBuild already holds this lock when it calls the constructor. Monitor locks are
            // reentrant for the same thread, so locking again here does not deadlock.
            lock (s_channelDictionary)
            {
                s_channelDictionary[txChannelHandle] = this;
            }
        }


        /// <summary>
        /// The lookup and the construction happen inside one lock, so two threads asking for the
        /// same handle receive the same instance.
        /// </summary>
        public static TxChannel GetOrBuild(nint handle, TraceSource traceSource)
        {
            lock (s_channelDictionary)
            {
                return s_channelDictionary.TryGetValue(handle, out var value) ? value : new TxChannel(handle, traceSource);
            }
        }

        /// <summary>
        /// Unlike GetOrBuild, this never constructs anything. TryGetValue leaves value as null when
        /// the handle is not registered, and that null is returned.
        /// </summary>
        public static TxChannel Get(nint handle)
        {
            lock (s_channelDictionary)
            {
                s_channelDictionary.TryGetValue(handle, out var value);
                return value;
            }
        }

        // Provides the parent device of this TX channel
        public RoutingDevice HostDevice
        {
            get
            {
                var handle = this.GetHostDeviceHandle();
                // A zero host handle is treated as having no host device, which makes DebugName
                // report a disconnected channel.
                if (handle.ToInt64() == 0)
                {
                    return null;
                }
                // The as cast yields null if the device found for the handle is not a
                // RoutingDevice.
                return DanteFacade.Routing.Device.GetByHandle(handle) as RoutingDevice;
            }
        }

        public override string DebugName
        {
            get
            {
                var hostDevice = HostDevice;
                return hostDevice != null ? hostDevice.DebugName + ".TX." + Name : "Disconnected TxChannel";
            }
        }


        // Provides a client interface to submit a request to the device service to set
        // a label for this TxChannel.
        public bool RequestSetLabel(ApplyStringRequest request)
        {
            // WARN: The dotnet version ignores non-device requests
            if (HostDevice != null)
            {
                // SetLabel is queued with the request on the host device. The true result reports
                // only that the work was queued, not that the label was applied.
                HostDevice.EnqueueRequestWork(request, SetLabel);
                return true;
            }
            return false;
        }

        // Provides a client interface to remove the provided label from the device service
        public bool RequestRemoveLabel(DanteFacade.BlankRequest request)
        {
            // WARN: The dotnet version ignores non-device requests
            if (HostDevice != null)
            {
                HostDevice.EnqueueRequestWork(request, RemoveLabel);
                return true;
            }
            return false;
        }

        // Disposes this TxChannel instance
        protected override void Dispose(bool disposing)
        {
            try
            {
                // Only the managed path unregisters the handle. Because base.Dispose runs in the
                // finally block, the base cleanup happens even if the removal throws.
                if (disposing) // false indicates called from finalizer
                {
                    lock (s_channelDictionary)
                    {
                        s_channelDictionary.Remove(m_channelHandle);
                    }
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        #region Object overrides
        public override string ToString()
        {
            return this.DebugName;
        }

        public override string ToVerboseString()
        {
            var sbuilder = new StringBuilder().Append(this.ToString()).Append(" [").Append(this.Formats).Append("]");
            // The output has the form "Dev.TX.Ch1 [formats][disabled][muted][Labels: {key:
            // value}]". Each flag and the label block appear only when they apply.
            if (!this.IsEnabled)
            {
                sbuilder.Append("[disabled]");
            }
            if (this.MuteStatus)
            {
                sbuilder.Append("[muted]");
            }

            // The iteration runs under a lock on m_labels itself, so it excludes only code that
            // locks the same object.
            lock (m_labels)
            {
                if (m_labels.Count > 0)
                {
                    sbuilder.Append("[Labels: ");
                    foreach (var kvp in m_labels)
                    {
                        sbuilder.Append("{").Append(kvp.Key).Append(": ").Append(kvp.Value).Append("}");
                    }
                    sbuilder.Append("]");
                }
            }
            return sbuilder.ToString();
        }
        #endregion

        #region Private Members

        readonly nint m_channelHandle;
        /// <summary>
        /// This registry is shared by every TxChannel and keyed by native handle. Each read and
        /// write of it is done while holding a lock on the dictionary.
        /// </summary>
        private static readonly Dictionary<nint, TxChannel> s_channelDictionary = new();
        #endregion

    }  // end class TxChannel
}  // end namespace PRIRORA.DanteDotNet.Routing
