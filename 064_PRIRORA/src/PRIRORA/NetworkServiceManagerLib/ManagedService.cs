/*
 * Manages the lifetime of a WCF ServiceHost for a derived service type, which supplies InitService
 * and ServiceTypeName. CommonConstruct registers the instance with NetworkServiceManager and
 * stores its schemes or bindings, ComonPreServiceHostInit turns those into address/binding pairs,
 * and CommonPostServiceHostInit adds discovery, MEX and fault-detail behaviours to the host that
 * InitService created. OpenService opens the host once. A Closed or Faulted host then schedules a
 * timer restart that waits until at least 60 seconds have passed since the last open attempt. The
 * host, the announcement client, the timer and the flags are all guarded by m_objLock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Discovery;
using System.Threading;
using PRIRORA.Severity;
using PRIRORA.NetworkUtils;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkServiceManagerLib
{
	/// <summary>
	/// Immutable pair of an endpoint URI and its binding; Address is null when GetAddressForScheme
	/// does not recognise the binding's scheme.
	/// </summary>
	public class AddressAndBinding
	{
		public AddressAndBinding(Uri address, Binding binding)
		{
			Address = address;
			Binding = binding;
		}

		public Uri Address { get; private set; }
		public Binding Binding { get; private set; }
	}
	public abstract class ManagedService : IDisposable
	{
		/// <summary>
		/// Starts empty and is replaced by ComonPreServiceHostInit; BaseAddresses and
		/// ProvidesTcpIpEndpoint read whatever is here at the time.
		/// </summary>
		protected List<AddressAndBinding> m_adressesAndBindings = new List<AddressAndBinding>();

		/// <summary>
		/// Null until InitService sets it, and set back to null by Down or by a failed open; every
		/// reader checks for null under m_objLock.
		/// </summary>
		protected ServiceHost m_serviceHost;

		/// <summary>
		/// Consulted only when m_bindings is null; explicit bindings take precedence.
		/// </summary>
		protected List<string> m_schemes;

		protected List<Binding> m_bindings;

		public event EventHandler<EventArgs> StateChanged;

		/// <summary>
		/// Installed as the current context while ServiceHost.Open runs, so the host picks it up at
		/// open time.
		/// </summary>
		protected SynchronizationContext m_synchronizationContext;

		/// <summary>
		/// Created lazily in CommonPostServiceHostInit and disposed and nulled in Down, so each
		/// restart gets a fresh client.
		/// </summary>
		protected AnnouncementClient m_announcementClient;

		protected bool m_enableDiscovery;

		protected bool m_sendAnnouncementsAutomatically;

		protected Uri m_mexEndpointUri;

		protected bool m_includeExceptionDetailsInFaults;

		protected abstract void InitService();

		/// <summary>
		/// Copies both sequences into lists so later enumeration sees a fixed snapshot, and
		/// registers with the manager before any host exists.
		/// </summary>
		protected void CommonConstruct(IEnumerable<string> schemes, IEnumerable<Binding> bindings, SynchronizationContext synchronizationContext)
		{
			m_bindings = (bindings != null ? bindings.ToList() : null);
			m_schemes = schemes != null ? schemes.ToList() : null;
			m_synchronizationContext = synchronizationContext;

			NetworkServiceManager.Instance.AddService(this);
		}

		/// <summary>
		/// Holds a single behaviour; a second call replaces the first.
		/// </summary>
		public void AddOptionalEndpointBehaviour(IEndpointBehavior optionalEndpointBehavior)
		{
			m_optionalEndpointBehavior = optionalEndpointBehavior;
		}

		/// <summary>
		/// False until ComonPreServiceHostInit has filled the address list, even if net.tcp was
		/// requested.
		/// </summary>
		public bool ProvidesTcpIpEndpoint()
		{
			return m_adressesAndBindings.Any(o => o.Binding.Scheme == Uri.UriSchemeNetTcp);
		}
	
		/// <summary>
		/// Binding element that refuses to build IReplyChannel listeners; it has no state, so Clone
		/// returns the same instance.
		/// </summary>
		private class ReplyOffBindingElement : BindingElement
		{
			public override BindingElement Clone()
			{
				return this;
			}

			public override T GetProperty<T>(BindingContext context)
			{
				return default(T);
			}

			/// <summary>
			/// Only the IReplyChannel shape is rejected; every other shape is decided by the inner
			/// elements.
			/// </summary>
			public override bool CanBuildChannelListener<TChannel>(BindingContext context)
			{
				if (typeof (TChannel) == typeof (IReplyChannel))
				{
					return false;
				}

				return context.CanBuildInnerChannelListener<TChannel>();
			}
		}

		/// <summary>
		/// Leaves the endpoint untouched unless its binding contains a UDP transport. If it does,
		/// the element is inserted at Count - 1, just before the last element (the transport), and
		/// the endpoint switches to the custom binding.
		/// </summary>
		public static void DisableIReplyChannelShape(ServiceEndpoint endpoint)
		{
			var customBinding = new CustomBinding(endpoint.Binding);

			// hack for conflicting Udp + Reply
			if (customBinding.Elements.Find<UdpTransportBindingElement>() != null)
			{
				// put a ReplyOffBindingElement before Udp. 
				customBinding.Elements.Insert(customBinding.Elements.Count - 1, new ReplyOffBindingElement());
				endpoint.Binding = customBinding;
			}
		}

		/// <summary>
		/// Explicit bindings win over schemes; if both are null the existing list, initially empty,
		/// is kept.
		/// </summary>
		protected void ComonPreServiceHostInit()
		{
			if (m_bindings != null)
			{
				// Each binding gets an address derived from its own scheme.
				m_adressesAndBindings = m_bindings.Select(MakeAddressAndBinding).ToList();
			}
			else if (m_schemes != null)
			{
				m_adressesAndBindings = GetAddressesAndBindingsForSchemes(m_schemes).ToList();
			}
		}

		/// <summary>
		/// Dereferences m_serviceHost, so it must run after InitService has assigned the host.
		/// </summary>
		protected void CommonPostServiceHostInit()
		{
			if (m_enableDiscovery)
			{
				m_serviceHost.AddServiceEndpoint(new UdpDiscoveryEndpoint());

				var discoveryBehavior = new ServiceDiscoveryBehavior();
				m_serviceHost.Description.Behaviors.Add(discoveryBehavior);

				// Reuses an existing client; Down clears it, so a new one is built on every
				// restart.
				if (m_announcementClient == null)
				{
					var announcementEndpoint = new UdpAnnouncementEndpoint();
					DisableIReplyChannelShape(announcementEndpoint);
					m_announcementClient = new AnnouncementClient(announcementEndpoint);
				}

				// These handlers are attached only when discovery is on, and Down and the
				// failed-open path detach them under the same condition.
				m_serviceHost.Opened += OnServiceHostOpened;
				m_serviceHost.Closed += OnServiceHostClosed;
				m_serviceHost.Faulted += OnServiceHostFaulted;
			}

			if (m_mexEndpointUri != null)
			{
				// An existing metadata behaviour is left as it is, and in that case
				// m_mexEndpointUri is not applied.
				var smb = m_serviceHost.Description.Behaviors.Find<ServiceMetadataBehavior>();
				if (smb == null)
				{
					Console.WriteLine("Adding MEX endpoint to service {0}", ServiceTypeName);
					smb = new ServiceMetadataBehavior {HttpGetEnabled = true, HttpGetUrl = m_mexEndpointUri };

					m_serviceHost.Description.Behaviors.Add(smb);
				}
			}

			// Only switches on an existing ServiceDebugBehavior; if none is present, one is not
			// added and an error is logged instead.
			if (ProcessUtil.IsInDevelopmentMode || m_includeExceptionDetailsInFaults)
			{
				var sdb = m_serviceHost.Description.Behaviors.Find<ServiceDebugBehavior>();
				if (sdb != null)
				{
					sdb.IncludeExceptionDetailInFaults = true;
				}
				else
				{
					s_trace.TraceEvent(TraceEventType.Error, 0, "InitService: Could not find ServiceDebugBehavior when setting IncludeExceptionDetailInFaults for service {0}", ServiceTypeName);
				}
			}
		}

		/// <summary>
		/// Text after the last dot, e.g. "A.B.Svc" gives "Svc"; with no dot, LastIndexOf returns
		/// -1, so the whole name is kept.
		/// </summary>
		public string ServiceTypeNameLastPart => ServiceTypeName.Substring(ServiceTypeName.LastIndexOf('.') + 1);

		public abstract string ServiceTypeName { get; }

		protected IEndpointBehavior m_optionalEndpointBehavior;

		private void RaiseStateChanged()
		{
			// Copying to a local means a handler removed between the null check and the call
			// cannot cause a null dereference.
			var stateChanged = StateChanged;
			if (stateChanged != null)
			{
				stateChanged(this, new EventArgs());
			}
		}

		/// <summary>
		/// Exceptions are logged and rethrown only when the process is configured to let unhandled
		/// exceptions terminate it; the Closed and Faulted handlers below follow the same rule.
		/// </summary>
		private void OnServiceHostOpened(object sender, EventArgs args)
		{
			try
			{
				RaiseStateChanged();

				if (m_sendAnnouncementsAutomatically)
				{
					AnnounceOnline();
				}
			}
			catch (Exception e)
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, "OnServiceHostOpened: Got exception: {0}", e);
				if (ProcessUtil.UnhandledExceptionsTerminateProcess)
				{
					throw;
				}
			}
		}

		private void OnServiceHostClosed(object sender, EventArgs args)
		{
			try
			{
				RaiseStateChanged();

				if (m_sendAnnouncementsAutomatically)
				{
					AnnounceOffline();
				}
			}
			catch (Exception e)
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, "OnServiceHostClosed: Got exception: {0}", e);
				if (ProcessUtil.UnhandledExceptionsTerminateProcess)
				{
					throw;
				}
			}
		}

		private void OnServiceHostFaulted(object sender, EventArgs args)
		{
			try
			{
				RaiseStateChanged();

				if (m_sendAnnouncementsAutomatically)
				{
					AnnounceOffline();
				}
			}
			catch (Exception e)
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, "OnServiceHostFaulted: Got exception: {0}", e);
				if (ProcessUtil.UnhandledExceptionsTerminateProcess)
				{
					throw;
				}
			}
		}

		/// <summary>
		/// Announces each endpoint in the host description, skipping those for which
		/// FromServiceEndpoint returns null. Failures are logged as warnings and never propagate to
		/// the caller.
		/// </summary>
		public void AnnounceOnline()
		{
			try
			{
				lock (m_objLock)
				{
					if (m_serviceHost != null)
					{
						if (m_announcementClient != null)
						{
							foreach (var endpoint in m_serviceHost.Description.Endpoints)
							{
								var epd = EndpointDiscoveryMetadata.FromServiceEndpoint(endpoint);
								if (epd != null)
								{
									m_announcementClient.AnnounceOnline(epd);
								}
							}
						}
						else
						{
							s_trace.TraceEvent(TraceEventType.Error, 0, "AnnounceOnline: Announcement client is NULL!");
						}
					}
					else
					{
						s_trace.TraceEvent(TraceEventType.Error, 0, "AnnounceOnline: Service host is NULL!");
					}
				}
			}
			catch (Exception e)
			{
				s_trace.TraceEvent(TraceEventType.Warning, 0, "AnnounceOnline: Failed sending announcement because: {0}", e.Message);
			}
		}

		/// <summary>
		/// Mirror of AnnounceOnline that sends offline announcements; called automatically on
		/// Closed and Faulted.
		/// </summary>
		protected void AnnounceOffline()
		{
			try
			{
				lock (m_objLock)
				{
					if (m_serviceHost != null)
					{
						if (m_announcementClient != null)
						{
							foreach (var endpoint in m_serviceHost.Description.Endpoints)
							{
								var epd = EndpointDiscoveryMetadata.FromServiceEndpoint(endpoint);
								if (epd != null)
								{
									m_announcementClient.AnnounceOffline(epd);
								}
							}
						}
						else
						{
							s_trace.TraceEvent(TraceEventType.Error, 0, "AnnounceOffline: Announcement client is NULL!");
						}
					}
					else
					{
						s_trace.TraceEvent(TraceEventType.Error, 0, "AnnounceOffline: Service host is NULL!");
					}
				}
			}
			catch (Exception e)
			{
				s_trace.TraceEvent(TraceEventType.Warning, 0, "AnnounceOffline: Failed sending announcement because: {0}", e.Message);
			}
		}

		/// <summary>
		/// For net.tcp it takes the available TCP base address, replaces the lowercase machine name
		/// with the main IP address, then appends NetworkComponentPart, "/", the last part of the
		/// type name and "/". For a component part "X" and type "A.Svc", the suffix is "X/Svc/".
		/// Unknown schemes return null.
		/// </summary>
		protected Uri GetAddressForScheme(String scheme)
		{
			if (scheme == Uri.UriSchemeNetTcp)
			{
				var strMainIpAddress = Singleton<HostNetworkInfo>.Instance.GetMainIpAddress();
				var strTcpipAvailableBaseAddress = ServiceModelEx.DiscoveryHelper.AvailableTcpBaseAddress.ToString().Replace(ProcessUtil.MachineName.ToLowerInvariant(), strMainIpAddress);

				strTcpipAvailableBaseAddress += NetworkServiceManager.Instance.NetworkComponentPart + "/" + ServiceTypeNameLastPart + "/";

				s_trace.TraceEvent(TraceEventType.Information, 0, "Configure service {0} with IP address \"{1}\" endpoint \"{2}\"", ServiceTypeNameLastPart, strMainIpAddress, strTcpipAvailableBaseAddress);
				return new Uri(strTcpipAvailableBaseAddress);
			}

			if (scheme == Uri.UriSchemeNetPipe)
			{
				// A new GUID on every call gives each call a distinct pipe address.
				return new Uri("net.pipe://localhost/" + NetworkServiceManager.Instance.NetworkComponentPart + "/" + ServiceTypeNameLastPart + "/" + Guid.NewGuid() + "/");
			}

			s_trace.TraceEvent(TraceEventType.Error, 0, "GetAddressForScheme: Don't know about Scheme {0}", scheme);
			return null;
		}

		/// <summary>
		/// Unknown schemes are logged and skipped, so the result can be shorter than the input;
		/// each known scheme gets a freshly made default binding.
		/// </summary>
		protected IEnumerable<AddressAndBinding> GetAddressesAndBindingsForSchemes(IEnumerable<string> schemes)
		{
			var list = new List<AddressAndBinding>();

			foreach (var strScheme in schemes)
			{
				if (strScheme == Uri.UriSchemeNetTcp)
				{
					list.Add(new AddressAndBinding(GetAddressForScheme(strScheme), DefaultBindings.MakeDefaultTcpBinding()));
				}
				else if (strScheme == Uri.UriSchemeNetPipe)
				{
					list.Add(new AddressAndBinding(GetAddressForScheme(strScheme), DefaultBindings.MakeDefaultNetPipeBinding()));
				}
				else
				{
					s_trace.TraceEvent(TraceEventType.Error, 0, "GetAddressesAndBindingsForSchemes: Don't know about Scheme {0}", strScheme);
				}
			}

			return list;
		}

		/// <summary>
		/// Only sets flags; they take effect when CommonPostServiceHostInit next runs.
		/// </summary>
		public void MakeDiscoverable(bool sendAnnoncementsAutomatically)
		{
			m_enableDiscovery = true;
			m_sendAnnouncementsAutomatically = sendAnnoncementsAutomatically;
		}

		/// <summary>
		/// Applied only during CommonPostServiceHostInit, and only if the host has no metadata
		/// behaviour yet.
		/// </summary>
		public void EnableHttpMexEndpoint (Uri uri) {
			m_mexEndpointUri = uri;
		}
		public void IncludeExceptionDetailsInFaults()
		{
			m_includeExceptionDetailsInFaults = true;
		}

		/// <summary>
		/// One lock covers all mutable state. Monitor locks are reentrant, so nested calls such as
		/// RestartService to RestartServiceHelper to Down and OpenServiceHost do not deadlock.
		/// </summary>
		readonly object m_objLock = new object();

		/// <summary>
		/// Set once by OpenService and never cleared; RestartService does nothing until it is set.
		/// </summary>
		bool m_bOpenServiceCalled;
		private bool m_disposed;

		/// <summary>
		/// Millisecond tick of the last open attempt, used to pace auto restarts against
		/// m_minRestartTickCount.
		/// </summary>
		ulong m_lastOpenTickCount;
		protected readonly ulong m_minRestartTickCount = 60000; // 60 seconds
		private Timer m_autoRestartTimer;

		/// <summary>
		/// Records the time before trying, so a failed attempt also counts toward the restart
		/// delay. It creates the host through InitService when none exists and attaches the
		/// auto-restart handlers on every open.
		/// </summary>
		private void OpenServiceHost()
		{
			lock (m_objLock)
			{
				m_lastOpenTickCount = EnvironmentEx.TickCount64;

				if (m_serviceHost == null)
				{
					InitService();
				}

				if (m_serviceHost != null)
				{
					SynchronizationContext oldSyncContext = null;

					try
					{
						// The previous context is restored on both the success and the failure
						// path, so the calling thread's context is unchanged afterwards.
						if (m_synchronizationContext != null)
						{
							oldSyncContext = SynchronizationContext.Current;
							SynchronizationContext.SetSynchronizationContext(m_synchronizationContext);
						}

						m_serviceHost.Closed += OnAutoRestartServiceHostClosed;
						m_serviceHost.Faulted += OnAutoRestartServiceHostFaulted;
						m_serviceHost.Open();

						if (m_synchronizationContext != null)
						{
							SynchronizationContext.SetSynchronizationContext(oldSyncContext);
						}
					}
					catch (Exception e)
					{
						if (m_synchronizationContext != null)
						{
							SynchronizationContext.SetSynchronizationContext(oldSyncContext);
						}

						// Only an exception of exactly type CommunicationException is logged by
						// message; every other type, derived ones included, is logged in full.
						if (e.GetType() == typeof (CommunicationException))
						{
							s_trace.TraceEvent(TraceEventType.Error, 0, "OpenService: Exception opening service for {0}: {1}", ServiceTypeName, e.Message);
						}
						else
						{
							s_trace.TraceEvent(TraceEventType.Error, 0, "OpenService: Exception opening service for {0}: {1}", ServiceTypeName, e);
						}

						try
						{
							// The host is aborted and nulled so that the next OpenServiceHost
							// calls InitService again; the discovery handlers are detached first.
							if (m_enableDiscovery)
							{
								m_serviceHost.Opened -= OnServiceHostOpened;
								m_serviceHost.Closed -= OnServiceHostClosed;
								m_serviceHost.Faulted -= OnServiceHostFaulted;
							}

							m_serviceHost.Abort();
							m_serviceHost = null;
						}
						catch (Exception ex)
						{
							s_trace.TraceEvent(TraceEventType.Error, 0, "OpenService: Exception aborting service {0}: {1}", ServiceTypeName, ex);
							m_serviceHost = null;
						}
					}
				}
				else
				{
					s_trace.TraceEvent(TraceEventType.Error, 0, "OpenService: Failed to create service host for service {0}", ServiceTypeName);
				}
			}
		}

		/// <summary>
		/// Only the first call opens. If that open fails, later calls here do not retry; only
		/// RestartService or the auto-restart timer will.
		/// </summary>
		public void OpenService()
		{
			lock (m_objLock)
			{
				if (!m_bOpenServiceCalled)
				{
					m_bOpenServiceCalled = true;
					OpenServiceHost();
				}
				else
				{
					s_trace.TraceEvent(TraceEventType.Error, 0, "OpenService: Call to open service but open had already been requested for service {0}", ServiceTypeName);
				}
			}
		}

		/// <summary>
		/// Cancels any pending timed restart, then restarts immediately, but only if OpenService
		/// was called before.
		/// </summary>
		public void RestartService()
		{
			lock (m_objLock)
			{
				if (m_autoRestartTimer != null)
				{
					s_trace.TraceEvent(TraceEventType.Warning, 0, "RestartService: Timer is set - disabling.");

					m_autoRestartTimer.Change(Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
					m_autoRestartTimer.Dispose();
					m_autoRestartTimer = null;
				}

				if (m_bOpenServiceCalled)
				{
					RestartServiceHelper();
				}
			}
		}

		/// <summary>
		/// Down followed by OpenServiceHost, done under the lock so no other call sees a
		/// half-restarted host; exceptions are logged and swallowed.
		/// </summary>
		private void RestartServiceHelper()
		{
			lock (m_objLock)
			{
				try
				{
					s_trace.TraceEvent(TraceEventType.Information, 0, "RestartService: Restarting service {0}", ServiceTypeName);
					Down();
					OpenServiceHost();
				}
				catch (Exception e)
				{
					s_trace.TraceEvent(TraceEventType.Error, 0, "RestartService: Exception restarting service {0}: {1}", ServiceTypeName, e);
				}
			}
		}

		// Event handler for determining whether service needs restarting
		private void OnAutoRestartServiceHostClosed(object sender, EventArgs args)
		{
			s_trace.TraceEvent(TraceEventType.Error, 0, "AutoRestartService: Raised for service {0}", ServiceTypeNameLastPart);
			OnAutoRestartServiceEvent(null, null);
		}

		private void OnAutoRestartServiceHostFaulted(object sender, EventArgs args)
		{
			s_trace.TraceEvent(TraceEventType.Error, 0, "AutoRestartService: Raised for service {0}", ServiceTypeNameLastPart);
			OnAutoRestartServiceEvent(null, null);
		}

		/// <summary>
		/// The timer is paused first, then given a new one-shot delay, so repeated Closed or
		/// Faulted events collapse into a single pending restart. If the last open was 20000 ms ago
		/// the delay is 60000 - 20000 = 40000 ms; after 90000 ms it is 1000 ms; at exactly 60000 ms
		/// the else branch gives 0.
		/// </summary>
		private void OnAutoRestartServiceEvent(object sender, EventArgs args)
		{
			lock (m_objLock)
			{
				if (m_autoRestartTimer != null)
				{
					m_autoRestartTimer.Change(-1, -1);
				}

				var dTicksSinceLastStart = EnvironmentEx.TickCount64 - m_lastOpenTickCount;

				int iTimeoutms;
				if (dTicksSinceLastStart > m_minRestartTickCount) 
				{
					iTimeoutms = 1000;
				}
				else
				{
					iTimeoutms = (int)(m_minRestartTickCount - dTicksSinceLastStart);
				}

				if (m_autoRestartTimer != null)
				{
					m_autoRestartTimer.Change(iTimeoutms, -1);
				}
				else
				{
					m_autoRestartTimer = new Timer(RestartServiceFromTimer, null, iTimeoutms, -1);
				}
			}
		}

		/// <summary>
		/// Runs on a timer thread. It disposes its own timer under the lock before restarting, so a
		/// later event creates a fresh timer instead of reusing this one.
		/// </summary>
		private void RestartServiceFromTimer(object dummy)
		{
			try
			{
				ThreadManager.AddAndSetDebugName("RestartServiceFromTimer");

				s_trace.TraceEvent(TraceEventType.Warning, 0, "RestartServiceFromTimer: Restarting service {0}", ServiceTypeNameLastPart);

				lock (m_objLock)
				{
					m_autoRestartTimer.Dispose();
					m_autoRestartTimer = null;

					RestartServiceHelper();
				}
			}
			catch (Exception e)
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, "RestartServiceFromTimer: Exception restarting service {0}: {1}", ServiceTypeNameLastPart, e);
			}
			finally
			{
				ThreadManager.ClearDebugName();
			}
		}

		/// <summary>
		/// Handlers are detached first so that the Close or Abort here raises neither StateChanged,
		/// announcements nor another auto restart. Close is skipped for a faulted host, and Abort
		/// runs whenever the state is not yet Closed.
		/// </summary>
		private void Down()
		{
			lock (m_objLock)
			{
				try
				{
					if (m_serviceHost != null)
					{
						if (m_enableDiscovery)
						{
							m_serviceHost.Opened -= OnServiceHostOpened;
							m_serviceHost.Closed -= OnServiceHostClosed;
							m_serviceHost.Faulted -= OnServiceHostFaulted;
							((IDisposable)m_announcementClient).Dispose();
							m_announcementClient = null;
						}

						m_serviceHost.Closed -= OnAutoRestartServiceHostClosed;
						m_serviceHost.Faulted -= OnAutoRestartServiceHostFaulted;

						if (m_serviceHost.State != CommunicationState.Faulted)
						{
							m_serviceHost.Close();
						}

						if (m_serviceHost.State != CommunicationState.Closed)
						{
							m_serviceHost.Abort();
						}

						m_serviceHost = null;
					}
				}
				catch (Exception e)
				{
					s_trace.TraceEvent(TraceEventType.Error, 0, "CloseService: Exception closing service {0} was {1}", ServiceTypeName, e);
					// The host and client references are dropped even after an error, so a later
					// open starts from scratch.
					m_serviceHost = null;
					m_announcementClient = null;
				}
			}
		}

		/// <summary>
		/// The timer is disposed before Down so no restart can be scheduled against a disposed
		/// instance; m_disposed is set even when disposing is false.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!m_disposed) 
			{
				if (disposing) 
				{
					if (m_autoRestartTimer != null)
					{
						m_autoRestartTimer.Dispose();
						m_autoRestartTimer = null;
					}

					Down();
				}
			}
			m_disposed = true;
		}

		public void Dispose() 
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// One trace source shared by every instance.
		/// </summary>
		protected static SeverityTraceSource s_trace = new SeverityTraceSource("ManagedService", SourceLevels.Information);

		/// <summary>
		/// Builds a new list on each call; it is empty until ComonPreServiceHostInit has run.
		/// </summary>
		public List<string> BaseAddresses
		{
			get
			{
				return m_adressesAndBindings.Select(o => o.Address.ToString()).ToList();
			}
		}

		public void Show(string preamble)
		{
			Console.WriteLine("{0} {1} {2} {3} {4}", preamble, ServiceTypeName, m_bOpenServiceCalled ? "[User Opened]" : "[Not User Opened]", ServiceAvailable ? "" : "(Currently unavailable)", BaseAddressHelper.BaseAddressesAsString(BaseAddresses));
		}

		private AddressAndBinding MakeAddressAndBinding(Binding binding)
		{
			return new AddressAndBinding(GetAddressForScheme(binding.Scheme), binding);
		}

		/// <summary>
		/// A host that is still Opening counts as available; any exception while reading State is
		/// logged and reported as unavailable.
		/// </summary>
		public bool ServiceAvailable
		{
			get
			{
				lock (m_objLock)
				{
					try
					{
						return m_serviceHost != null && (m_serviceHost.State == CommunicationState.Opened || m_serviceHost.State == CommunicationState.Opening);
					}
					catch (Exception e)
					{
						s_trace.TraceEvent(TraceEventType.Error, 0, "ServiceAvailable: Exception getting state for service {0}: {1}", ServiceTypeName, e);
						return false;
					}
				}
			}
		}
	}
}
