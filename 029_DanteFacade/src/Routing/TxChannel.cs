using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace DanteFacade.Routing
{
    /// <summary>
    /// A transmit channel of an open routing device, over its native dr_txchannel handle.
    /// </summary>
    public abstract class TxChannel : Channel, IDisposable
    {
        IntPtr m_id;

        TraceSource m_traceSource;

        object m_lock = new object();

        protected TxChannel(nint txChannelHandle, TraceSource traceSource)
        {
            m_id = txChannelHandle;
            m_traceSource = traceSource;
        }

        public unsafe bool IsEnabled
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                lock (m_lock)
                {
                    if (m_id == IntPtr.Zero) return false;
                    return NativeMethods.dr_txchannel_is_enabled((dr_txchannel*)m_id.ToPointer()) == 1;
                }
            }
        }

        /// <summary>The labels of the channel by label id, as last read by <see cref="RefreshLabels"/>; lock it to read.</summary>
        protected readonly Dictionary<ushort, string> m_labels = new Dictionary<ushort, string>();

        /// <summary>A copy of the channel's labels by label id.</summary>
        public Dictionary<ushort, string> Labels
        {
            get { lock (m_labels) return new Dictionary<ushort, string>(m_labels); }
        }

        /// <summary>Raised after <see cref="RefreshLabels"/> has read the channel's labels.</summary>
        public event EventHandler LabelsChanged;

        /// <summary>Reads the channel's labels from the device.</summary>
        public unsafe void RefreshLabels()
        {
            const int maxLabels = 16;
            var labels = new Dictionary<ushort, string>();
            lock (m_lock)
            {
                if (Invalidated) return;
                ushort count = maxLabels;
                dr_txlabel_t* read = stackalloc dr_txlabel_t[maxLabels];
                if (NativeMethods.dr_txchannel_get_txlabels((dr_txchannel*)m_id.ToPointer(), &count, read) == 0)
                {
                    for (int i = 0; i < Math.Min((int)count, maxLabels); i++) labels[read[i].id] = new String(read[i].name);
                }
            }
            lock (m_labels)
            {
                m_labels.Clear();
                foreach (var label in labels) m_labels.Add(label.Key, label.Value);
            }
            LabelsChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>True when the channel carries the name, as its own or as one of its labels.</summary>
        public unsafe bool HasNameOrLabel(string name)
        {
            lock (m_lock)
            {
                if (Invalidated) return false;
                using (var context = new msclr.interop.marshal_context())
                {
                    return NativeMethods.dr_txchannel_has_name((dr_txchannel*)m_id.ToPointer(), context.marshal_as(name), 1) != 0;
                }
            }
        }

        /// <summary>Asks the host device to add the request's label to this channel.</summary>
        protected unsafe void SetLabel(ApplyStringRequest request)
        {
            SubmitOnHostDevice(request, () => NativeMethods.dr_txchannel_add_txlabel((dr_txchannel*)m_id.ToPointer(), request.Id, request.StringChars));
        }

        /// <summary>Asks the host device to remove the channel's labels.</summary>
        protected unsafe void RemoveLabel(BlankRequest request)
        {
            SubmitOnHostDevice(request, () => NativeMethods.dr_txchannel_remove_txlabel((dr_txchannel*)m_id.ToPointer(), request.Id, null));
        }

        void SubmitOnHostDevice(Request request, Func<uint> submit)
        {
            var device = Device.GetByHandle(GetHostDeviceHandle());
            if (device == null || Invalidated) request.ProcessResponse(Result.NotFound);
            else device.SubmitRequest(request, _ => submit());
        }

        /// <summary>The canonical name of the channel, as the device reports it.</summary>
        public override unsafe String Name
        {
            get
            {
                lock (m_lock)
                {
                    if (Invalidated) return null;
                    sbyte* name = NativeMethods.dr_txchannel_get_canonical_name((dr_txchannel*)m_id.ToPointer());
                    return name == null ? null : new String(name);
                }
            }
        }

        /// <summary>The formats the channel sends; host defaults until the channel reports its own.</summary>
        public override ValueType Formats
        {
            get { return HostDeviceCapabilities.Default; }
        }

        public override unsafe bool MuteStatus
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                lock (m_lock)
                {
                    if (Invalidated) return false;
                    return NativeMethods.dr_txchannel_is_muted((dr_txchannel*)m_id.ToPointer()) == 1;
                }
            }
        }

        /// <summary>Transmit channel properties are read live from the device; a refresh counts whether the channel is stale.</summary>
        public override unsafe void RefreshProperties()
        {
            lock (m_lock)
            {
                ++RefreshPropertiesCount;
                if (Invalidated) return;
                if (NativeMethods.dr_txchannel_is_stale((dr_txchannel*)m_id.ToPointer()) != 0) ++FoundStaleCount;
            }
        }

        /// <summary>How many times the channel was marked stale.</summary>
        public uint MarkedStaleCount { get; private set; }

        /// <summary>How many times the channel's properties were refreshed.</summary>
        public uint RefreshPropertiesCount { get; private set; }

        /// <summary>How many refreshes found the channel stale.</summary>
        public uint FoundStaleCount { get; private set; }

        public void ResetDiagnosticCounts()
        {
            lock (m_lock)
            {
                MarkedStaleCount = RefreshPropertiesCount = FoundStaleCount = 0;
            }
        }

        internal override bool Invalidated
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return m_id == IntPtr.Zero; }
        }

        internal override unsafe UInt16 DanteId
        {
            get
            {
                lock (m_lock)
                {
                    if (Invalidated) throw new ObjectDisposedException("TxChannel has been disposed, so Dante ID can not be obtained");
                    return NativeMethods.dr_txchannel_get_id((dr_txchannel*)m_id.ToPointer());
                }
            }
        }

        internal override unsafe bool IsStale
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                lock (m_lock)
                {
                    if (Invalidated) return false;
                    return NativeMethods.dr_txchannel_is_stale((dr_txchannel*)m_id.ToPointer()) == 1;
                }
            }
        }

        public override unsafe void MarkChannelAsStale()
        {
            lock (m_lock)
            {
                if (Invalidated) return;
                ++MarkedStaleCount;
                NativeMethods.dr_txchannel_mark_stale((dr_txchannel*)m_id.ToPointer());
            }
        }

        /// <summary>The handle of the device this channel belongs to; zero once the channel is freed.</summary>
        public unsafe IntPtr GetHostDeviceHandle()
        {
            lock (m_lock)
            {
                if (m_id == IntPtr.Zero) return IntPtr.Zero;
                return new IntPtr(NativeMethods.dr_txchannel_get_device((dr_txchannel*)m_id.ToPointer()));
            }
        }

        protected TraceSource TraceSource
        {
            get { return m_traceSource; }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                lock (m_lock)
                {
                    m_id = IntPtr.Zero;
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
