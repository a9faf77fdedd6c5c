using System;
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
