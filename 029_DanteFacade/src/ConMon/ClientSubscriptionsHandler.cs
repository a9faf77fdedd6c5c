/*
 * Wraps a native client handle and answers subscription queries against it, returning empty
 * defaults once the handle is zero. Each query takes m_lock, checks the handle and only then calls
 * into the native library, so a concurrent Invalidate cannot clear the handle partway through a
 * query. Invalidate tells the registered change handler with an empty array and then zeroes the
 * handle. Dispose does that only while a handle is still present.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace DanteFacade
{
    namespace ConMon
    {
        public partial class ClientSubscriptionsHandler : IDisposable
        {
            public ClientSubscriptionsHandler()
            {
                m_changesHandler = null;
            }

            public IHandlesClientSubscriptionsChanges ChangeHandler
            {
                get { return m_changesHandler; }
                set { m_changesHandler = value; }
            }

            public ushort MaxSubscriptions
            {
                get
                {
                    lock (m_lock)
                    {
                        // With no handle this reports 0 instead of asking the native library.
                        if (m_dapiClientResourceId != IntPtr.Zero)
                        {
                            return conmon_client_max_subscriptions(m_dapiClientResourceId);
                        }
                    }
                    return 0;
                }
            }

            public List<ClientSubscription> AllSubscriptions
            {
                get
                {
                    lock (m_lock)
                    {
                        if (m_dapiClientResourceId != IntPtr.Zero)
                        {
                            List<ClientSubscription> subscriptions = new List<ClientSubscription>();

                            // Walks every slot index from 0 up to the native maximum and wraps
                            // only non-null slots, so the list can be shorter than
                            // MaxSubscriptions. For a maximum of 4 with slots 1 and 3 empty, two
                            // subscriptions come back.
                            ushort maxSubscriptions = conmon_client_max_subscriptions(m_dapiClientResourceId);
                            for (int i = 0; i < maxSubscriptions; ++i)
                            {
                                IntPtr ptr = conmon_client_subscription_at_index(m_dapiClientResourceId, (ushort)i);
                                if (ptr != IntPtr.Zero)
                                {
                                    subscriptions.Add(new ClientSubscription(ptr));
                                }
                            }

                            return subscriptions;
                        }
                    }
                    // Once the handle is cleared this returns null, not an empty list, so callers
                    // must check for it.
                    return null;
                }
            }

            public ClientSubscription GetSubscription(ChannelType channelType, string deviceName)
            {
                lock (m_lock)
                {
                    if (m_dapiClientResourceId != IntPtr.Zero)
                    {
                        return new ClientSubscription(m_dapiClientResourceId, channelType, deviceName);
                    }
                }
                return null;
            }

            [return: MarshalAs(UnmanagedType.U1)]
            public bool IsGloballySubscribedOnChannel(ChannelType channelType)
            {
                lock (m_lock)
                {
                    if (m_dapiClientResourceId != IntPtr.Zero)
                    {
                        // The channel type is narrowed to ushort, and any nonzero native result
                        // counts as subscribed.
                        return (conmon_client_is_subscribed_global(m_dapiClientResourceId, (ushort)channelType) != 0);
                    }
                }
                return false;
            }

            internal void SetTraceSource(TraceSource trace)
            {
                m_trace = trace;
            }

            internal void Invalidate()
            {
                lock (m_lock)
                {
                    // The handler is called while m_lock is held, so other threads querying this
                    // object wait until it returns.
                    DanteFacade.ConMon.IHandlesClientSubscriptionsChanges plh = m_changesHandler;

                    if (plh != null)
                    {
                        plh.ProcessChanges(new ConMon.ClientSubscription[0]);
                    }
                    m_dapiClientResourceId = IntPtr.Zero;
                }
            }

            protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
            {
                if (disposing)
                {
                    // Skipping when the handle is already zero keeps a second Dispose, or a
                    // Dispose after Invalidate, from notifying the handler again.
                    if (m_dapiClientResourceId != IntPtr.Zero)
                    {
                        Invalidate();
                    }
                }
            }

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            /// <summary>
            /// A zero handle means there is no client, and every query then returns its empty
            /// default.
            /// </summary>
            IntPtr m_dapiClientResourceId; // dptr<dapi_client>
            TraceSource m_trace = null;
            /// <summary>
            /// Guards m_dapiClientResourceId, while m_changesHandler and m_trace are assigned
            /// without it.
            /// </summary>
            object m_lock = new object();
            IHandlesClientSubscriptionsChanges m_changesHandler;
        }

        public interface IHandlesClientSubscriptionsChanges
        {
            void ProcessChanges(ClientSubscription[] changedSubscriptions);
        }
    }
}
