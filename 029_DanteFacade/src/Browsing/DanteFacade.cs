/*
 * Wraps native handles, held as IntPtr, in managed objects: browse labels and channels, an
 * environment, a device's network properties and a collection of flows. Each wrapper dereferences
 * its pointer only while it is non-zero. Dispose(true) leads to Invalidate, which zeroes the
 * pointer, so later reads return empty strings, false or status codes instead of touching native
 * memory. Label's Invalidate also deregisters its id from a static instance table.
 * DelegatedRequest runs an optional callback before handing a response on to the request it wraps.
 * Ping responses are matched by id under a request lock, removed, then processed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
namespace DanteFacade.Browsing
{
    public class Label : NetworkNode, IDisposable
    {
        /// <summary>
        /// Static table shared by every Label; Invalidate removes this label's id from it.
        /// </summary>
        internal static LabelInstances Instances = new LabelInstances();
        private object m_lock;
        /// <summary>
        /// Native label pointer; zero means invalidated, and Reconfirm and RefreshName check for
        /// zero before dereferencing it.
        /// </summary>
        private IntPtr m_id;
        /// <summary>
        /// Cached name, written only by RefreshName when the native name differs from it.
        /// </summary>
        private string m_name;

        private void Cleanup()
        {
            this.Invalidate();
        }

        internal IntPtr Id
        {
            get
            {
                return this.m_id;
            }
        }

        /// <summary>
        /// Re-reads the name from the native label, raising OnNameChanged if it changed.
        /// </summary>
        internal override void Refresh()
        {
            this.RefreshName();
        }

        /// <summary>
        /// Runs under m_lock so it cannot interleave with Reconfirm; a second call finds m_id
        /// already zero and does nothing.
        /// </summary>
        internal override void Invalidate()
        {
            using (Lock @lock = new Lock(this.m_lock))
            {
                if (this.m_id != IntPtr.Zero)
                {
                    // The id is zeroed only after deregistration succeeds; on failure the id is
                    // kept and an exception is thrown, so the label stays usable.
                    if (Label.Instances.Deregister(this.m_id))
                    {
                        this.m_id = new IntPtr(0);
                        return;
                    }
                    throw new System.ApplicationException("Label ID has not been invalidated but instance deregistration failed.");
                }
            }
        }

        public override string Name
        {
            get
            {
                return this.m_name;
            }
        }

        /// <summary>
        /// includeChildren is not read by this body; the result is the native status code.
        /// </summary>
        public unsafe override uint Reconfirm([MarshalAs(UnmanagedType.U1)] bool includeChildren)
        {
            using (Lock @lock = new Lock(this.m_lock))
            {
                db_browse_label* ptr = (db_browse_label*)this.m_id.ToPointer();
                if (ptr == null)
                {
                    // An invalidated label returns 5 without calling into native code.
                    return 5u;
                }
                return Module1.db_browse_label_reconfirm(ptr);
            }
        }

        private unsafe void RefreshName()
        {
            // If the native name pointer is null the name becomes empty, e.g. a cached "Mic 1"
            // with a null pointer sets m_name to "" and fires OnNameChanged.
            string text = string.Empty;
            db_browse_label* ptr = (db_browse_label*)this.m_id.ToPointer();
            // With m_id zero nothing changes, so a disposed label keeps its last cached name.
            if (ptr != null)
            {
                sbyte* ptr2 = Module1.db_browse_label_get_name(ptr);
                if (ptr2 != null)
                {
                    // Reads the native bytes up to the first null terminator.
                    text = new string(ptr2);
                }
                // Comparing with the cached value makes OnNameChanged fire only on a real change.
                if (text != this.Name)
                {
                    this.m_name = text;
                    this.OnNameChanged();
                }
            }
        }

        /// <summary>
        /// Hook for subclasses; m_name already holds the new value when it runs.
        /// </summary>
        protected virtual void OnNameChanged()
        {
        }

        /// <summary>
        /// Dispose the object
        /// </summary>
        /// <remarks>
        /// <para>
        /// Used since most things that need to be disposable inherit from <see cref="T:System.ComponentModel.Component">Component</see>,
        /// which implements <see cref="T:System.IDisposable">IDisposable</see>.
        /// </para>
        /// </remarks>
        /// <param name="disposing">Whether this object is being disposed via a call to Dispose
        /// or garbage collected.</param>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // When disposing is false nothing is released here, so the id stays registered.
            if (disposing)
            {
                this.Cleanup();
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <remarks>
        /// <para>Derived classes shouldn't need to override this.  Override <see cref="M:DanteFacade.Browsing.Label.Dispose(System.Boolean)" /> instead.</para>
        /// </remarks>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
    public partial class Channel : NetworkNode, IDisposable
    {
        /// <summary>
        /// Static table shared by every Channel.
        /// </summary>
        internal static ChannelInstances Instances = new ChannelInstances();
        private object m_lock;
        private IntPtr m_id;
        private Dictionary<uint, Label> m_labels;

        private void Cleanup()
        {
            this.Invalidate();
        }

        internal IntPtr Id
        {
            get
            {
                return this.m_id;
            }
        }

        /// <summary>
        /// Unlike Label, read live from the native channel on each access under m_lock; a zero id
        /// or null native string yields an empty string.
        /// </summary>
        public unsafe override string Name
        {
            get
            {
                using (Lock @lock = new Lock(this.m_lock))
                {
                    db_browse_channel* ptr = (db_browse_channel*)this.m_id.ToPointer();
                    if (ptr == null)
                    {
                        return string.Empty;
                    }
                    sbyte* ptr2 = Module1.db_browse_channel_get_canonical_name(ptr);
                    if (ptr2 == null)
                    {
                        return string.Empty;
                    }
                    return new string(ptr2);
                }
            }
        }

        /// <summary>
        /// Refreshing a channel means refreshing its labels.
        /// </summary>
        internal override void Refresh()
        {
            this.RefreshLabels();
        }

        /// <summary>
        /// Dispose the object
        /// </summary>
        /// <remarks>
        /// <para>
        /// Used since most things that need to be disposable inherit from <see cref="T:System.ComponentModel.Component">Component</see>,
        /// which implements <see cref="T:System.IDisposable">IDisposable</see>.
        /// </para>
        /// </remarks>
        /// <param name="disposing">Whether this object is being disposed via a call to Dispose
        /// or garbage collected.</param>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                this.Cleanup();
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <remarks>
        /// <para>Derived classes shouldn't need to override this.  Override <see cref="M:DanteFacade.Browsing.Channel.Dispose(System.Boolean)" /> instead.</para>
        /// </remarks>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
namespace DanteFacade
{
    public class Environment : IDisposable
    {
        /// <summary>
        /// Native environment pointer; zeroed by Invalidate after release.
        /// </summary>
        private IntPtr m_id;
        internal IntPtr Id
        {
            get
            {
                return this.m_id;
            }
        }

        private void Cleanup()
        {
            // Skips Invalidate once the pointer is zero, so repeated Dispose calls release only
            // once.
            if (this.m_id != IntPtr.Zero)
            {
                this.Invalidate();
            }
        }

        /// <summary>
        /// Returns true only when it released a pointer, false when it was already zero.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private unsafe bool Invalidate()
        {
            aud_env* ptr = (aud_env*)this.m_id.ToPointer();
            if (ptr == null)
            {
                return false;
            }
            Module1.aud_env_release(ptr);
            // Clearing after release makes a second call return false instead of releasing twice.
            this.m_id = new IntPtr(0);
            return true;
        }

        /// <summary>
        /// <para>
        /// Used since most things that need to be disposable inherit from <see cref="T:System.ComponentModel.Component">Component</see>,
        /// which implements <see cref="T:System.IDisposable">IDisposable</see>.
        /// </para>
        /// </summary>
        /// <param name="disposing">Whether this object is being disposed via a call to Dispose
        /// or garbage collected.</param>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                this.Cleanup();
            }
        }

        /// <remarks>
        /// <para>Derived classes shouldn't need to override this.  Override <see cref="M:DanteFacade.Environment.Dispose(System.Boolean)" /> instead.</para>
        /// </remarks>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
namespace DanteFacade
{
    /// <summary>
    /// Takes over the original request's id so a response for that id reaches this wrapper.
    /// </summary>
    internal abstract class DelegatedRequestBase : Request
    {
        protected unsafe DelegatedRequestBase(Request originalRequest)
        {
            this.RequestId = originalRequest.RequestId;
        }
    }
    internal class DelegatedRequest<TRequest> : DelegatedRequestBase where TRequest : Request
    {
        /// <summary>
        /// The request this one stands in for; it receives the same error code.
        /// </summary>
        private TRequest m_originalRequest;
        private RequestCallback<TRequest> m_callback;

        public TRequest OriginalRequest
        {
            get
            {
                return this.m_originalRequest;
            }
        }

        public RequestCallback<TRequest> Callback
        {
            get
            {
                return this.m_callback;
            }
        }

        /// <summary>
        /// Order matters: base processing first, then the original's id is reset to 0, then the
        /// callback sees the original, and only then does the original process the error.
        /// </summary>
        internal unsafe override void ProcessResponse(uint error)
        {
            base.ProcessResponse(error);
            this.m_originalRequest.RequestId = 0L;
            if (this.m_callback != null)
            {
                TRequest oriinalRequest = this.m_originalRequest;
                this.m_callback(oriinalRequest);
            }
            this.m_originalRequest.ProcessResponse(error);
        }
    }
}
namespace DanteFacade.Routing
{
    public partial class DeviceNetworkProperties
    {
        private IntPtr m_deviceId;
        private DeviceState m_state;
        /// <summary>
        /// Pending pings, guarded by m_requestLock.
        /// </summary>
        private RequestCollection<PingRequest> m_pingRequests;
        private object m_requestLock;
        public DeviceState State
        {
            get
            {
                return this.m_state;
            }
        }

        internal DeviceNetworkProperties(IntPtr deviceId)
        {
            this.m_deviceId = deviceId;
            // Starts in Error until the state is set elsewhere.
            this.m_state = DeviceState.Error;
        }

        public override string ToString()
        {
            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
            DeviceState state = this.m_state;
            stringBuilder.Append("State: ").Append(state);
            // The endpoint is appended only when CanCommunicate, e.g. "State: Error" stands alone.
            if (this.CanCommunicate)
            {
                stringBuilder.Append(" @").Append(this.IPEndPoint);
            }
            return stringBuilder.ToString();
        }

        internal unsafe void HandlePingResponse(void* requestId, uint result)
        {
            using (Lock @lock = new Lock(this.m_requestLock))
            {
                // Unknown or already handled ids give null and are ignored, so a duplicate
                // response is dropped.
                PingRequest pingRequest = this.m_pingRequests.GetById(requestId);
                if (pingRequest != null)
                {
                    // Removed before processing so the same request cannot be matched twice.
                    this.m_pingRequests.Remove(pingRequest);
                    pingRequest.ProcessResponse(result);
                }
            }
        }

        /// <summary>
        /// Sets Error, zeroes the device id and drops pending pings without processing them; a late
        /// response then finds no request.
        /// </summary>
        internal void Abort()
        {
            this.m_state = DeviceState.Error;
            this.m_deviceId = new IntPtr(0);
            using (Lock @lock = new Lock(this.m_requestLock))
            {
                this.m_pingRequests.Clear();
            }
        }
    }
}
namespace DanteFacade.Routing
{
    public class FlowCollection<TFlow> where TFlow : Flow
    {
        /// <summary>
        /// Bundles the functions that supply the flow count, the native handle at an index, and the
        /// builder that wraps a handle in a TFlow.
        /// </summary>
        internal class Resources
        {
            public GetNumFlows m_getNumFlows;
            public GetFlowHandleAtIndex m_flowHandleGetter;
            public FlowCollection<TFlow>.BuildFlow m_flowBuilder;
        }
        internal unsafe delegate TFlow BuildFlow(dr_handle* flowHandle);
        /// <summary>
        /// Flows keyed by uint, guarded by m_lock.
        /// </summary>
        private Dictionary<uint, TFlow> m_flows;
        private object m_lock;
        private FlowCollection<TFlow>.Resources m_resources;
        internal FlowCollection(FlowCollection<TFlow>.Resources resources)
        {
            this.m_flows = new Dictionary<uint, TFlow>();
            this.m_lock = new object();
            this.m_resources = resources;
        }

        /// <summary>
        /// Empties the flow table under the lock; the resources stay set.
        /// </summary>
        public void Clear()
        {
            using (Lock @lock = new Lock(this.m_lock))
            {
                this.m_flows.Clear();
            }
        }
    }
}
