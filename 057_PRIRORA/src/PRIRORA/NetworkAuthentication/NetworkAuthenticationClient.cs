using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;

using System.ServiceModel;

using PRIRORA.Severity;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkUtils;
using PRIRORA.UtilsLib;
using PRIRORA.NetworkClientManagerLib;
using PRIRORA.NetworkDatabaseLib;

namespace PRIRORA.NetworkAuthentication
{
    /// <summary>
    /// Client for auth service.
    /// 
    /// To use:
    ///  1. Instantiate an AuthenticationClient
    ///  2. Handle the PasswordNeeded event
    ///  3. Use AuthenticateWithComponent
    /// </summary>
    public class NetworkAuthenticationClient
    {
        #region Data
        /// <summary>
        /// Keep the client information dictionary up to date - indexed by IP Address/component.
        /// </summary>
        private readonly Dictionary<string, AuthenticatingClientInformation> m_dClientInformation = new Dictionary<string, AuthenticatingClientInformation>();
        /// <summary>
        /// Keep the client dictionary up to date - indexed by IP Address. The actual authenication client.
        /// </summary>
        private readonly Dictionary<string, DuplexManagedClient<IAuthenticationService, IAuthenticationServiceCallback>> m_dClients = new Dictionary<string, DuplexManagedClient<IAuthenticationService, IAuthenticationServiceCallback>>();
        /// <summary>
        /// Event for when the password is required by a remote machine.
        /// </summary>
        private EventHandler<PasswordNeededEventArgs> m_PasswordNeededEv;
        /// <summary>
        /// The last authentication message raised.
        /// </summary>
        private MsgEventArgs m_LastAuthenticationMessage;
        /// <summary>
        /// Optional password for server entry. If null user must be prompted for password.
        /// </summary>
        private string passwordOption;
        /// <summary>
        /// Singleton instance.
        /// </summary>
        private static readonly Lazy<NetworkAuthenticationClient> theInstance = new Lazy<NetworkAuthenticationClient>();
        /// <summary>
        /// Severity trace level for the class.
        /// </summary>
        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("NetworkAuthenticationClient", SourceLevels.Warning);
        /// <summary>
        /// Random number generator for new session ids.
        /// </summary>
        private static readonly RandomNumberGenerator random = RandomNumberGenerator.Create();
        #endregion

        /// <summary>
        /// Constructor - adds the diagnostic commands.
        /// </summary>
        public NetworkAuthenticationClient()
        {
            // Commands are registered once per instance. Instance creates the singleton lazily, so
            // the console commands appear on first use of Instance.
            AddTerminalCommands();
        }

        #region Events
        /// <summary>
        /// Password is required. 
        /// </summary>
        public event EventHandler<PasswordNeededEventArgs> PasswordNeeded
        {
            add
            {
                // Lock-free subscription. Combine into a new delegate and publish it only if the
                // field still holds the delegate that was read. If another thread swapped it in
                // between, CompareExchange returns the newer value and the loop retries, so no
                // concurrent add or remove is lost.
                EventHandler<PasswordNeededEventArgs> previousHandler;
                EventHandler<PasswordNeededEventArgs> currentHandler = m_PasswordNeededEv;
                do
                {
                    previousHandler = currentHandler;
                    EventHandler<PasswordNeededEventArgs> newHandler = (EventHandler<PasswordNeededEventArgs>)Delegate.Combine(previousHandler, value);
                    currentHandler = Interlocked.CompareExchange<EventHandler<PasswordNeededEventArgs>>(ref m_PasswordNeededEv, newHandler, previousHandler);
                } while (previousHandler != currentHandler);
            }
            remove
            {
                // Same compare-and-swap retry as the add accessor. Removing a handler that was
                // never added leaves the delegate unchanged, so the loop exits on the first pass.
                EventHandler<PasswordNeededEventArgs> previousHandler;
                EventHandler<PasswordNeededEventArgs> currentHandler = m_PasswordNeededEv;
                do
                {
                    previousHandler = currentHandler;
                    EventHandler<PasswordNeededEventArgs> newHandler = (EventHandler<PasswordNeededEventArgs>)Delegate.Remove(previousHandler, value);
                    currentHandler = Interlocked.CompareExchange<EventHandler<PasswordNeededEventArgs>>(ref m_PasswordNeededEv, newHandler, previousHandler);
                } while (previousHandler != currentHandler);
            }
        }
        /// <summary>
        /// Event to raise when the authentication message has changed.
        /// </summary>
        private EventHandler<MsgEventArgs> m_AuthenticationMessageChangedEv;
        /// <summary>
        /// Raised when the authentication message changed.
        /// Where MSGType is actually a type derived from MsgEventArgs.
        /// </summary>
        public event EventHandler<MsgEventArgs> AuthenticationMessageChanged
        {
            add
            {
                // Same lock-free compare-and-swap pattern as PasswordNeeded.
                EventHandler<MsgEventArgs> previousHandler;
                EventHandler<MsgEventArgs> currentHandler = m_AuthenticationMessageChangedEv;
                do
                {
                    previousHandler = currentHandler;
                    EventHandler<MsgEventArgs> newHandler = (EventHandler<MsgEventArgs>)Delegate.Combine(previousHandler, value);
                    currentHandler = Interlocked.CompareExchange<EventHandler<MsgEventArgs>>(ref m_AuthenticationMessageChangedEv, newHandler, previousHandler);
                } while (previousHandler != currentHandler);

            }
            remove
            {
                // Retries until the removal is published against an unchanged field.
                EventHandler<MsgEventArgs> previousHandler;
                EventHandler<MsgEventArgs> currentHandler = m_AuthenticationMessageChangedEv;
                do
                {
                    previousHandler = currentHandler;
                    EventHandler<MsgEventArgs> newHandler = (EventHandler<MsgEventArgs>)Delegate.Remove(previousHandler, value);
                    currentHandler = Interlocked.CompareExchange<EventHandler<MsgEventArgs>>(ref m_AuthenticationMessageChangedEv, newHandler, previousHandler);
                } while (previousHandler != currentHandler);

            }
        }

        /// <summary>
        /// Event to raise when asked nicely to disconnect.
        /// </summary>
        private EventHandler<DisconnectEventArgs> m_PleaseDisconnectEv;
        /// <summary>
        /// Raised when asked to disconnect nicely.
        /// </summary>
        public event EventHandler<DisconnectEventArgs> PleaseDisconnect
        {
            add
            {
                // Same lock-free compare-and-swap pattern as PasswordNeeded.
                EventHandler<DisconnectEventArgs> previousHandler;
                EventHandler<DisconnectEventArgs> currentHandler = m_PleaseDisconnectEv;
                do
                {
                    previousHandler = currentHandler;
                    EventHandler<DisconnectEventArgs> newHandler = (EventHandler<DisconnectEventArgs>)Delegate.Combine(previousHandler, value);
                    currentHandler = Interlocked.CompareExchange<EventHandler<DisconnectEventArgs>>(ref m_PleaseDisconnectEv, newHandler, previousHandler);
                } while (previousHandler != currentHandler);

            }
            remove
            {
                // Retries until the removal is published against an unchanged field.
                EventHandler<DisconnectEventArgs> previousHandler;
                EventHandler<DisconnectEventArgs> currentHandler = m_PleaseDisconnectEv;
                do
                {
                    previousHandler = currentHandler;
                    EventHandler<DisconnectEventArgs> newHandler = (EventHandler<DisconnectEventArgs>)Delegate.Remove(previousHandler, value);
                    currentHandler = Interlocked.CompareExchange<EventHandler<DisconnectEventArgs>>(ref m_PleaseDisconnectEv, newHandler, previousHandler);
                } while (previousHandler != currentHandler);

            }
        }

        /// <summary>
        /// Event to raise when the clients that are authenticating are changed.
        /// </summary>
        private EventHandler<AuthenticationClientsUpdatedEventArgs> m_ClientsUpdatedEv;
        /// <summary>
        /// Raised when the authentication clients changed.
        /// </summary>
        public event EventHandler<AuthenticationClientsUpdatedEventArgs> ClientsUpdated
        {
            add
            {
                // Same lock-free compare-and-swap pattern as PasswordNeeded.
                EventHandler<AuthenticationClientsUpdatedEventArgs> previousHandler;
                EventHandler<AuthenticationClientsUpdatedEventArgs> currentHandler = m_ClientsUpdatedEv;
                do
                {
                    previousHandler = currentHandler;
                    EventHandler<AuthenticationClientsUpdatedEventArgs> newHandler = (EventHandler<AuthenticationClientsUpdatedEventArgs>)Delegate.Combine(previousHandler, value);
                    currentHandler = Interlocked.CompareExchange<EventHandler<AuthenticationClientsUpdatedEventArgs>>(ref m_ClientsUpdatedEv, newHandler, previousHandler);
                } while (previousHandler != currentHandler);
            }
            remove
            {
                // Retries until the removal is published against an unchanged field.
                EventHandler<AuthenticationClientsUpdatedEventArgs> previousHandler;
                EventHandler<AuthenticationClientsUpdatedEventArgs> currentHandler = m_ClientsUpdatedEv;
                do
                {
                    previousHandler = currentHandler;
                    EventHandler<AuthenticationClientsUpdatedEventArgs> newHandler = (EventHandler<AuthenticationClientsUpdatedEventArgs>)Delegate.Remove(previousHandler, value);
                    currentHandler = Interlocked.CompareExchange<EventHandler<AuthenticationClientsUpdatedEventArgs>>(ref m_ClientsUpdatedEv, newHandler, previousHandler);
                } while (previousHandler != currentHandler);
            }
        }
        #endregion
        #region Properties
        /// <summary>
        /// Singleton instance.
        /// </summary>
        public static NetworkAuthenticationClient Instance
        {
            get
            {
                // Lazy<T> with its default mode creates exactly one instance even when several
                // threads ask at once. It uses the public constructor, which also registers the
                // diagnostic commands.
                return theInstance.Value;
            }
        }
        #endregion

        #region Methods
        #region Event Raisers
        /// <summary>
        /// Raise PleaseDisconnect.
        /// </summary>
        /// <param name="ipAddress">IP address we are to disconnect from.</param>
        private void RaisePleaseDisconnect(string ipAddress)
        {
            traceSource.TraceEvent(TraceEventType.Information, 0, "RaisePleaseDisconnect: Raise for {0}", ipAddress);

            // Copy to a local first, so an unsubscribe on another thread between the null check
            // and the call cannot make the call hit null.
            EventHandler<DisconnectEventArgs> anEvent = this.m_PleaseDisconnectEv;
            if (anEvent != null)
                anEvent(this, new DisconnectEventArgs() { IpAddress = ipAddress });
        }

        /// <summary>
        /// Handle a "please disconnect request".
        /// </summary>
        /// <param name="ipAddress">The IP address we are to disconnect from.</param>
        internal void HandlePleaseDisconnect(string ipAddress, string networkComponentType)
        {
            // Runs off the caller's thread, so the caller returns at once. Subscribers are told
            // before the connection is torn down, and exceptions are only traced because nothing
            // awaits this task.
            Task.Run(() =>
            {
                try
                {
                    ThreadManager.AddAndSetDebugName("HandlePleaseDisconnect");
                    RaisePleaseDisconnect(ipAddress);
                    // networkComponentType must be the component enum's name as text. It is
                    // appended to ipAddress to build the same key the dictionaries were filled
                    // with.
                    CloseConnection(ipAddress, networkComponentType);
                }
                catch (Exception ex)
                {
                    traceSource.TraceEvent(TraceEventType.Error, 0, "HandlePleaseDisconnect: Got exception {0}", ex);
                }
                finally
                {
                    ThreadManager.ClearDebugName();
                }
            });
        }

        /// <summary>
        /// Raise the event asking for the authentication message to be changed.
        /// </summary>
        /// <param name="eventArgs">Contains the message for the window title.</param>
        private void RaiseAuthenticationMessageChanged(MsgEventArgs eventArgs)
        {
            // Duplicate suppression compares the text only. Repeating the same message does not
            // re-raise the event, even when the severity type differs. A new text replaces the
            // stored message and is raised.
            if (this.m_LastAuthenticationMessage == null || eventArgs.Message != m_LastAuthenticationMessage.Message)
            {
                this.m_LastAuthenticationMessage = eventArgs;  // Keep the latest messages.
                EventHandler<MsgEventArgs> anEvent = this.m_AuthenticationMessageChangedEv;
                if (anEvent != null)
                    anEvent(this, eventArgs);
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// On client being closed.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event args - unused.</param>
        private void OnClientFaultedOrClosed(object sender, EventArgs e)
        {
            // Update the dictionary.
            traceSource.TraceEvent(TraceEventType.Warning, 0, "OnClientFaultedOrClosed: Client has faulted or closed.");
            // Keys are collected under the m_dClients lock and used afterwards under the
            // m_dClientInformation lock, so both locks are never held at once here.
            List<string> removeKeys = new List<string>();   // Keys to remove.
            lock (m_dClients)
            {
                // The sender is matched by reference. ToList takes a snapshot so entries can be
                // removed from the dictionary while iterating; removing during a live enumeration
                // would throw.
                foreach (KeyValuePair<string, DuplexManagedClient<IAuthenticationService, IAuthenticationServiceCallback>> kvp in m_dClients.Where(kvp => kvp.Value == sender).ToList())
                {
                    traceSource.TraceEvent(TraceEventType.Error, 0, "OnClientFaultedOrClosed: Remove client with key {0}", kvp.Key);
                    m_dClients.Remove(kvp.Key);
                    removeKeys.Add(kvp.Key);
                }
            }
            // Now remove from the client information.
            lock (m_dClientInformation)
            {
                foreach (string key in removeKeys)
                {
                    // The client information entry is left in place; only the disconnect request
                    // is raised for it.
                    AuthenticatingClientInformation authenticatingClientInformation;    // To get the client information.

                    // Do async to avoid a lock issue.
                    if (m_dClientInformation.TryGetValue(key, out authenticatingClientInformation))
                        Task.Run(() =>
                        {
                            try
                            {
                                ThreadManager.AddAndSetDebugName("OnClientFaultedOrClosed");
                                // The lambda captures the loop's local, which is declared inside
                                // the loop, so each task sees its own entry.
                                RaisePleaseDisconnect(authenticatingClientInformation.IpAddress);
                            }
                            catch (Exception ex)
                            {
                                traceSource.TraceEvent(TraceEventType.Error, 0, "OnClientFaultedOrClosed: Exception: {0}", ex);
                            }
                            finally
                            {
                                ThreadManager.ClearDebugName();
                            }
                        });
                }
            }

            // Raised even when no key matched the sender; the event itself runs asynchronously.
            RaiseClientUpdated();
        }

        /// <summary>
        /// Authenticate with the component (and IP address).
        /// </summary>
        /// <param name="ipAddress">IP address of machine.</param>
        /// <param name="componentType">Type of component on machine to authenticate with.</param>
        /// <param name="connectionIndex">The index for the connection Logging.DdcServices/TcNetSession is allowed to open. 0 = up to me, 1,2.. = value to use.</param>
        /// <returns>True if all OK.</returns>
        public bool AuthenticateWithComponent(string ipAddress, NetworkComponentType componentType, out int? connectionIndex)
        {
            // Stays false on every early return and on every exception, so the caller only gets
            // true after a key was accepted or obtained.
            bool authenticationOk = false;
            // Preset from the cache, so the caller receives the last known index even when
            // authentication fails or the remote is below version 6. Null means no index has been
            // cached.
            connectionIndex = GetConnectionIndex(ipAddress, componentType);

            try
            {
                // May reuse a connected client or replace a faulted one. Null means no endpoint
                // was found or the new client did not connect.
                DuplexManagedClient<IAuthenticationService, IAuthenticationServiceCallback> authenticationClient = GetClientForComponent(ipAddress, componentType);   // Get (or create) client.
                if (authenticationClient != null)
                {
                    if (authenticationClient.ConnectedOk)
                    {
                        traceSource.TraceEvent(TraceEventType.Information, 0, "AuthenticateWithComponent: Connected OK");

                        #region Get what happened last time
                        // Get stuff from the server.
                        try
                        {
                            string ourIpAddress = Singleton<HostNetworkInfo>.Instance.GetMainIpAddress();
                            string ourType = NetworkDatabaseLib.NetworkDatabase.Instance.ComponentType.ToString();

                            // The whole remote conversation runs under the client's lock. This
                            // keeps concurrent authentications against the same client from
                            // interleaving their calls.
                            lock (authenticationClient.ClientLock)
                            {
                                // Figure out how much we can handle.
                                int remoteVersion = 0;  // Assume the worst. 

                                // Will remain [0] unless we get for for the server.
                                // Get what the actual limit was for old version of the authentication client/server.
                                try
                                {
                                    // The remote's reported version gates every later step. Below
                                    // 5 fails; 6 and up adds connection indexes; 7 and up adds
                                    // session ids; 8 and up adds the "known about us" check. A
                                    // failure to read it returns false before anything is cached.
                                    remoteVersion = authenticationClient.Client.AuthenticationVersion();
                                    traceSource.TraceEvent(TraceEventType.Information, 0, "AuthenticateWithComponent: Got version {0}", remoteVersion);
                                }
                                catch (Exception ex)
                                {
                                    traceSource.TraceEvent(TraceEventType.Error, 0, "AuthenticateWithComponent: Exception getting version: {0}", ex);
                                    // Returning inside lock and try blocks releases the lock; the
                                    // outer return value stays false.
                                    return false;
                                }

                                // Remember what the remote can handle - used for callback methods.
                                SetClientVersion(ipAddress, componentType, remoteVersion);

                                // Versions 0 to 4 are refused, but the version has already been
                                // stored above. Diagnostics and CloseConnection can still see it.
                                if (remoteVersion < 5)
                                {   // If it is just too old - get out now.
                                    traceSource.TraceEvent(TraceEventType.Warning, 0, "AuthenticateWithComponent: Can't authenticate with {0} {1} as it is too old - version {2}",
                                        componentType, ipAddress, remoteVersion);
                                    // Exits with authenticationOk still false.
                                    return false;
                                }

                                // Authenticate version 7 onwards supports SessionId.
                                if (remoteVersion >= 7)
                                {
                                    // Reuses the session id cached for this machine and component,
                                    // so re-subscribing keeps the same id. A new id is generated
                                    // only when none is cached.
                                    int sessionId = GetSessionId(ipAddress, componentType);     // Add a new session id for the request.
                                    authenticationClient.Client.SubscribeWithSessionId(ourIpAddress, ourType, sessionId);
                                }
                                else
                                {   // Otherwise normal subscribe.
                                    // Versions 5 and 6 subscribe without a session id.
                                    authenticationClient.Client.Subscribe(ourIpAddress, ourType);
                                }

                                // We can only proceeed if remote connections are allowed.
                                bool remoteConnectionsAllowed = authenticationClient.Client.AreRemoteConnectionsAllowed(ourIpAddress, ourType);
                                // Cached before acting on it, so diagnostics show why a refused
                                // connection stopped.
                                SetRemoteConnectionsAllowed(ipAddress, componentType, remoteConnectionsAllowed);

                                // The status message goes out before the early return; the caller
                                // only sees false.
                                if (!remoteConnectionsAllowed)
                                {
                                    RaiseAuthenticationMessageChanged(new ErrorMsgEventArgs("Remote connections are not allowed."));
                                    // Exits with authenticationOk still false.
                                    return false;
                                }

                                // Get any cached alpha from authentication service.
                                int? intCachedAlpha = GetCachedAlpha(ipAddress, componentType);
                                // A cached key skips the password exchange when the remote still
                                // accepts it. A rejected key is cleared so the next attempt does
                                // not retry it.
                                if (intCachedAlpha != null)
                                {
                                    try
                                    {
                                        // The cast is safe here because the null check above
                                        // proves a value is present.
                                        if (authenticationClient.Client.CheckKeyValidity(ourIpAddress, ourType, (int)intCachedAlpha))
                                            authenticationOk = true;
                                        else
                                            ResetCachedKey(ipAddress, componentType);
                                    }
                                    catch (Exception ex)
                                    {
                                        // A failure here is not fatal. authenticationOk stays
                                        // false and the flow falls through to fresh key
                                        // negotiation below.
                                        traceSource.TraceEvent(TraceEventType.Error, 0, "AuthenticateWithComponent: Exception checking key validity: {0}", ex);
                                    }
                                }

                                // Check if the other end is happy.
                                if (!authenticationOk)
                                {   // Check if the remote see us, and if has a stored password for us.
                                    // Remotes below version 8 cannot answer this question, so they
                                    // are treated as knowing about us.
                                    bool otherEndKnows = true;   // Assume the other end is ok.
                                    if (remoteVersion >= 8)
                                        otherEndKnows = authenticationClient.Client.CheckWeAreKnownAbout(ourIpAddress, ourType);
                                    // When the remote does not know about us, nothing further is
                                    // asked and the method returns false without a message.
                                    SetOtherEndKnowsAboutUs(ipAddress, componentType, otherEndKnows);

                                    if (otherEndKnows)
                                    {   // The remote end knows about us - we can proceed.
                                        // Check if a password is required.
                                        bool passwordRequired = authenticationClient.Client.IsPasswordRequired(ourIpAddress, NetworkDatabaseLib.NetworkDatabase.Instance.ComponentType.ToString());
                                        // Cached for diagnostics and for ClientsUpdated
                                        // subscribers.
                                        SetPasswordRequired(ipAddress, componentType, passwordRequired);

                                        if (passwordRequired)
                                        {   // Yes password required.
                                            // A password stored by AddOrReplacePassword, from the
                                            // user or from the diag option, is tried first. With
                                            // none stored, passwordOk stays false.
                                            bool passwordOk = false;
                                            // Null means no password has been supplied yet for
                                            // this machine and component.
                                            string enteredPassword = GetEnteredPassword(ipAddress, componentType);
                                            if (enteredPassword != null)
                                            {
                                                passwordOk = authenticationClient.Client.CheckPasswordValidity(ourIpAddress, ourType, enteredPassword);
                                                // The result is recorded only when a password was
                                                // actually tried.
                                                SetGotAValidPassword(ipAddress, componentType, passwordOk);
                                            }

                                            // A valid password can still yield no key. In that
                                            // case nothing is cached and false is returned without
                                            // a message.
                                            if (passwordOk)
                                            {
                                                int? intKey = authenticationClient.Client.GetKeyForIpAddressWithPassword(ourIpAddress, ourType, enteredPassword);
                                                if (intKey != null)
                                                {   // Cache the key for next time.
                                                    authenticationOk = true;
                                                    // The cached key lets the next call take the
                                                    // CheckKeyValidity shortcut instead of sending the
                                                    // password again.
                                                    SetCachedKeyValue(ipAddress, componentType, (int)intKey);

                                                    // Get the connection index if supported (remoteSupportLevel is 6+)
                                                    if (remoteVersion >= 6)
                                                    {
                                                        // Replaces the preset out value with the remote's
                                                        // answer, which may be null, and caches it for the
                                                        // next call.
                                                        connectionIndex = authenticationClient.Client.GetConnectionIndex(ourIpAddress, ourType);
                                                        SetConnectionIndex(ipAddress, componentType, connectionIndex);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // This attempt fails either way. The password is
                                                // only gathered for a later call to
                                                // AuthenticateWithComponent.
                                                RaiseAuthenticationMessageChanged(new StatusMsgEventArgs("A password is required to connect."));
                                                // With no console diag password set, the UI is asked
                                                // through PasswordNeeded. Otherwise the diag
                                                // password is stored and picked up by the next
                                                // attempt.
                                                if (passwordOption == null)
                                                    RaisePasswordNeeded(ipAddress, componentType);      // Ask user for the password.
                                                else
                                                    AddOrReplacePassword(ipAddress, componentType, passwordOption); // Use the entered password.
                                            }
                                        }
                                        else
                                        {   // No password required
                                            // Without a password the remote hands out the key
                                            // directly. Null means it gave none, and false is
                                            // returned.
                                            int? intKey = authenticationClient.Client.GetKeyForIpAddress(ourIpAddress, NetworkDatabaseLib.NetworkDatabase.Instance.ComponentType.ToString());
                                            if (intKey != null)
                                            {   // Cache the key for next time.
                                                authenticationOk = true;
                                                // Cached so later calls can use the key-validity
                                                // shortcut.
                                                SetCachedKeyValue(ipAddress, componentType, (int)intKey);

                                                // Get the connection index if supported (remoteSupportLevel is 6+)
                                                if (remoteVersion >= 6)
                                                {
                                                    // Only remotes at version 6 or above can report an
                                                    // index; older ones keep the preset value.
                                                    connectionIndex = authenticationClient.Client.GetConnectionIndex(ourIpAddress, ourType);
                                                    SetConnectionIndex(ipAddress, componentType, connectionIndex);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any remote call failure inside the lock ends here. authenticationOk
                            // keeps whatever it was when the failure happened.
                            traceSource.TraceEvent(TraceEventType.Error, 0, "AuthenticateWithComponent: Failed with exception {0}", ex);
                        }
                        #endregion
                    }
                    else
                    {
                        // GetClientForComponent only returns connected clients, but the state may
                        // change before this check.
                        traceSource.TraceEvent(TraceEventType.Warning, 0, "Could not connect client {0} {1}", componentType, ipAddress);
                    }
                }
                else
                {
                    // No endpoint was found, or the new client failed to connect.
                    traceSource.TraceEvent(TraceEventType.Warning, 0, "Could not create client {0} {1}", componentType, ipAddress);
                }
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "AuthenticateWithComponent: Failed with exception: {0}", ex);
            }

            return authenticationOk;
        }

        /// <summary>
        /// Check if the passed IP address & component is connected and authenticating (or authenticated).
        /// </summary>
        /// <param name="ipAddress">IP address to check.</param>
        /// <param name="networkComponentType">Component type to check.</param>
        /// <returns>True if a client is connecting/connected.</returns>
        public bool ConnectedAndAuthenticating(string ipAddress, NetworkComponentType networkComponentType)
        {
            lock (m_dClients)
            {
                return m_dClients.ContainsKey(ipAddress + networkComponentType);
            }
        }

        /// <summary>
        /// Sever a connection to the client - tries to do so in a nice way.
        /// </summary>
        /// <param name="ipAddress">IP address of the comnection to close.</param>
        /// <param name="networkComponentType">Component type to close.</param>
        public void CloseConnection(string ipAddress, string networkComponentType)
        {
            // Held across the remote Unsubscribe and Close, so no other thread can create or
            // remove this client meanwhile.
            lock (m_dClients)
            {
                try
                {
                    DuplexManagedClient<IAuthenticationService, IAuthenticationServiceCallback> dummyClient;  // Dummy variable for TryGetValue
                    // The key must match the concatenation used when the client was added, so
                    // networkComponentType has to be the enum's name.
                    if (this.m_dClients.TryGetValue(ipAddress + networkComponentType, out dummyClient))
                    {
                        try
                        {   // Version 7 onwards we can remove connection indexes.
                            AuthenticatingClientInformation authenticatingClientInformation;    // Dummy

                            bool gotInformation;    // True if client information was found.
                            lock (m_dClientInformation)
                                gotInformation = m_dClientInformation.TryGetValue(ipAddress + networkComponentType, out authenticatingClientInformation);
                            if (gotInformation)
                            {
                                // Only remotes at version 7 or above understand Unsubscribe, and
                                // calling it on a broken channel would only fail.
                                if (authenticatingClientInformation.Version >= 7 && dummyClient.ConnectedOk)
                                {
                                    // Same per-client lock as the authentication conversation, so
                                    // Unsubscribe cannot interleave with an authentication in
                                    // progress.
                                    lock (dummyClient.ClientLock)
                                    {   // Remove any connection indexes which may be stored remotely.
                                        dummyClient.Client.Unsubscribe(Singleton<HostNetworkInfo>.Instance.GetMainIpAddress(), NetworkDatabaseLib.NetworkDatabase.Instance.ComponentType.ToString());
                                    }
                                }
                            }

                            // Raised before Close and repeated only if the text differs from the
                            // last message.
                            RaiseAuthenticationMessageChanged(new WarningMsgEventArgs("Disconnected from remote machine."));

                            // Closing can fire HasFaultedOrClosed, whose handler also locks
                            // m_dClients. This thread already holds that lock, and a monitor lock
                            // can be re-entered by the same thread.
                            dummyClient.Close();
                        }
                        catch (Exception ex)
                        {
                            traceSource.TraceEvent(TraceEventType.Error, 0, "CloseConnection: Exception closing connection: {0}", ex);
                        }
                        traceSource.TraceEvent(TraceEventType.Information, 0, "Remove client for IP address {0} component {1}", ipAddress, networkComponentType);
                        // Removed even if Unsubscribe or Close threw, so a broken client is never
                        // kept.
                        this.m_dClients.Remove(ipAddress + networkComponentType);  // Remove from map.
                    }
                    else
                    {
                        traceSource.TraceEvent(TraceEventType.Error, 0, "HandlePleaseDisconnect: Could not find client IP address {0} component {1}", ipAddress, networkComponentType);
                    }
                }
                catch (Exception ex)
                {
                    traceSource.TraceEvent(TraceEventType.Error, 0, "HandlePleaseDisconnect: Exception removing client: {0}", ex);
                }
            }

            // Runs after leaving the m_dClients lock. It drops the cached key, password, session
            // id and index for this pair, so the next authentication starts fresh.
            RemoveClient(ipAddress, networkComponentType);

            // Raised after both dictionaries are updated, so subscribers see the reduced list.
            RaiseClientUpdated();
        }

        /// <summary>
        /// Remove client information for this IP address and component.
        /// </summary>
        /// <param name="ipAddress">IP address.</param>
        /// <param name="componentType">Component type.</param>
        private void RemoveClient(string ipAddress, string componentType)
        {
            lock (m_dClientInformation)
            {
                // Removing a missing key is a no-op.
                this.m_dClientInformation.Remove(ipAddress + componentType);
            }
        }

        /// <summary>
        /// Set client version.
        /// </summary>
        /// <param name="ipAddress">IP address.</param>
        /// <param name="componentType">Component type.</param>
        /// <param name="version">Version to set.</param>
        private void SetClientVersion(string ipAddress, NetworkComponentType componentType, int version)
        {
            // Each setter below follows one rule: update the existing entry, or create an entry
            // holding just this field. Callers need not check whether the pair is known.
            lock (this.m_dClientInformation)
            {
                AuthenticatingClientInformation authenticatingClientInformation;
                if (this.m_dClientInformation.TryGetValue(ipAddress + componentType, out authenticatingClientInformation))
                {
                    authenticatingClientInformation.Version = version;
                }
                else
                {   // Add new authenticating client information.
                    // The key is the address text plus the enum name, matching every other lookup.
                    this.m_dClientInformation.Add(ipAddress + componentType, new AuthenticatingClientInformation(ipAddress, componentType) { Version = version });
                }
            }
        }

        /// <summary>
        /// Set the cached key value.
        /// </summary>
        /// <param name="ipAddress">The IP address we want to authenticated with.</param>
        /// <param name="componentType">Type of component.</param>
        /// <param name="persistentKey">The key to cache.</param>
        private void SetCachedKeyValue(string ipAddress, NetworkComponentType componentType, int persistentKey)
        {
            lock (this.m_dClientInformation)
            {
                AuthenticatingClientInformation authenticatingClientInformation;
                if (this.m_dClientInformation.TryGetValue(ipAddress + componentType, out authenticatingClientInformation))
                {
                    authenticatingClientInformation.Key = persistentKey;
                    // The notification runs on a background task and takes this same lock. It
                    // cannot deadlock, but it only sees the new value after this lock is released.
                    RaiseClientUpdated();
                }
                else
                {   // Add new authenticating client information.
                    this.m_dClientInformation.Add(ipAddress + componentType, new AuthenticatingClientInformation(ipAddress, componentType) { Key = persistentKey });
                    RaiseClientUpdated();
                }
            }
        }

        /// <summary>
        /// Set what the remote connection index is.
        /// </summary>
        /// <param name="ipAddress">The IP address we want to authenticated with.</param>
        /// <param name="componentType">Type of component.</param>
        /// <param name="connectionIndex">The connection index and null value).</param>
        private void SetConnectionIndex(string ipAddress, NetworkComponentType componentType, int? connectionIndex)
        {
            lock (this.m_dClientInformation)
            {
                AuthenticatingClientInformation authenticatingClientInformation;
                if (this.m_dClientInformation.TryGetValue(ipAddress + componentType, out authenticatingClientInformation))
                {
                    // Null is stored as-is and means no index is known.
                    authenticatingClientInformation.ConnectionIndex = connectionIndex;
                    RaiseClientUpdated();
                }
                else
                {   // Add new authenticating client information.
                    this.m_dClientInformation.Add(ipAddress + componentType, new AuthenticatingClientInformation(ipAddress, componentType) { ConnectionIndex = connectionIndex });
                    RaiseClientUpdated();
                }
            }
        }

        /// <summary>
        /// Get the connection index used last time.
        /// </summary>
        /// <param name="ipAddress">IP address of target.</param>
        /// <param name="componentType">Component type of target.</param>
        /// <returns>The connection index, or null if none cached.</returns>
        private int? GetConnectionIndex(string ipAddress, NetworkComponentType componentType)
        {
            lock (this.m_dClientInformation)
            {
                AuthenticatingClientInformation authenticatingClientInformation;    // To get client information.

                if (this.m_dClientInformation.TryGetValue(ipAddress + componentType, out authenticatingClientInformation))
                    return authenticatingClientInformation.ConnectionIndex;
                return null;
            }
        }

        /// <summary>
        /// Get the cached key value.
        /// </summary>
        /// <param name="ipAddress">The IP address we want to authenticated with.</param>
        /// <param name="componentType">Type of component.</param>
        /// <returns>The cached key, or null (empty value means force authentication).</returns>
        private int? GetCachedAlpha(string ipAddress, NetworkComponentType componentType)
        {
            lock (this.m_dClientInformation)
            {
                AuthenticatingClientInformation authenticatingClientInformation;    // To get client information.

                // Null means nothing is cached, either because there is no entry or because the
                // key was reset after the remote rejected it.
                if (this.m_dClientInformation.TryGetValue(ipAddress + componentType, out authenticatingClientInformation))
                    return authenticatingClientInformation.Key;
            }
            return null;
        }

        /// <summary>
        /// Reset a connection to not have cached alpha.
        /// </summary>
        /// <param name="ipAddress">The IP address we want to authenticated with.</param>
        /// <param name="componentType">Type of component.</param>
        private void ResetCachedKey(string ipAddress, NetworkComponentType componentType)
        {
            lock (this.m_dClientInformation)
            {
                AuthenticatingClientInformation authenticatingClientInformation;    // To store client information.

                if (this.m_dClientInformation.TryGetValue(ipAddress + componentType, out authenticatingClientInformation))
                {
                    // The rest of the entry is kept. Only the key is dropped, so the next attempt
                    // negotiates a new one.
                    authenticatingClientInformation.Key = null;
                    RaiseClientUpdated();
                }
            }
        }

        /// <summary>
        /// Get a new session id for using with comms to a remote machine.
        /// </summary>
        /// <returns>A 4 byte nice random session id.</returns>
        private int GetSessionId()
        {
            // Uses a cryptographic generator so session ids are not predictable.
            byte[] bytes = new byte[sizeof(int)];
            random.GetBytes(bytes);
            // Masking the sign bit keeps the id in 0 to int.MaxValue. For example, bytes giving -5
            // (0xFFFFFFFB) become 0x7FFFFFFB. A result of 0 counts as "no id" below and is
            // replaced on the next request.
            return BitConverter.ToInt32(bytes, 0) & int.MaxValue;
        }

        /// <summary>
        /// Get the session id we used last time for contact.
        /// </summary>
        /// <param name="ipAddress">The IP address we want to authenticated with.</param>
        /// <param name="componentType">Type of component.</param>
        /// <returns>The cached session id, or a new session id if one is not available.</returns>
        private int GetSessionId(string ipAddress, NetworkComponentType componentType)
        {
            lock (this.m_dClientInformation)
            {
                AuthenticatingClientInformation authenticatingClientInformation;    // To get client information (to get cached session id last used).

                if (this.m_dClientInformation.TryGetValue(ipAddress + componentType, out authenticatingClientInformation))
                {
                    // Zero marks an entry without a session id, such as one created by another
                    // setter. A new id is generated then and kept for later calls.
                    if (authenticatingClientInformation.SessionId == 0)
                        authenticatingClientInformation.SessionId = GetSessionId();      // Get new session id
                    return authenticatingClientInformation.SessionId;
                }

                AuthenticatingClientInformation newAuthenticatingClientInformation = new AuthenticatingClientInformation(ipAddress, componentType);
                // The new entry gets an id straight away, so the first subscribe for a new pair
                // already carries one.
                newAuthenticatingClientInformation.SessionId = GetSessionId();
                this.m_dClientInformation.Add(ipAddress + componentType, newAuthenticatingClientInformation);
                return newAuthenticatingClientInformation.SessionId;
            }
        }

        /// <summary>
        /// Set if remote connections are allowed.
        /// </summary>
        /// <param name="ipAddress">The IP address we want to authenticated with.</param>
        /// <param name="componentType">Type of component.</param>
        /// <param name="value">True if remote connections are allowed.</param>
        private void SetRemoteConnectionsAllowed(string ipAddress, NetworkComponentType componentType, bool value)
        {
            lock (this.m_dClientInformation)
            {
                AuthenticatingClientInformation authenticatingClientInformation;    // To store client information.
                if (this.m_dClientInformation.TryGetValue(ipAddress + componentType, out authenticatingClientInformation))
                {
                    // The notification runs on a background task and takes this same lock, so it
                    // sees the value only after this lock is released.
                    authenticatingClientInformation.AllowedToConnect = value;
                    RaiseClientUpdated();
                }
                else
                {   // Add new authenticating client information.
                    this.m_dClientInformation.Add(ipAddress + componentType, new AuthenticatingClientInformation(ipAddress, componentType) { AllowedToConnect = value });
                    RaiseClientUpdated();
                }
            }
        }

        /// <summary>
        /// Set if a valid password has been entered.
        /// </summary>
        /// <param name="ipAddress">The IP address we want to authenticated with.</param>
        /// <param name="componentType">Type of component.</param>
        /// <param name="value">True if a valid password has been entered.</param>
        private void SetGotAValidPassword(string ipAddress, NetworkComponentType componentType, bool value)
        {
            lock (this.m_dClientInformation)
            {
                AuthenticatingClientInformation authenticatingClientInformation;    // To store client information.

                if (this.m_dClientInformation.TryGetValue(ipAddress + componentType, out authenticatingClientInformation))
                {
                    // No ClientsUpdated is raised for this field.
                    authenticatingClientInformation.GotValidPassword = value;
                }
                else
                {   // Add new authenticating client information.
                    this.m_dClientInformation.Add(ipAddress + componentType, new AuthenticatingClientInformation(ipAddress, componentType) { GotValidPassword = value });
                }
            }
        }

        /// <summary>
        /// Set if a password is required.
        /// </summary>
        /// <param name="ipAddress">The IP address we want to authenticated with.</param>
        /// <param name="componentType">Type of component.</param>
        /// <param name="passwordRequired">True if a password is required.</param>
        private void SetPasswordRequired(string ipAddress, NetworkComponentType componentType, bool passwordRequired)
        {
            lock (this.m_dClientInformation)
            {
                AuthenticatingClientInformation authenticatingClientInformation;    // To get the client information.

                if (this.m_dClientInformation.TryGetValue(ipAddress + componentType, out authenticatingClientInformation))
                {
                    // The notification runs on a background task and takes this same lock, so it
                    // sees the value only after this lock is released.
                    authenticatingClientInformation.PasswordRequired = passwordRequired;
                    RaiseClientUpdated();
                }
                else
                {   // Add new authenticating client information.
                    this.m_dClientInformation.Add(ipAddress + componentType, new AuthenticatingClientInformation(ipAddress, componentType) { PasswordRequired = passwordRequired });
                    RaiseClientUpdated();
                }
            }
        }

        /// <summary>
        /// Set if the other end knows about us.
        /// </summary>
        /// <param name="ipAddress">The IP address we want to authenticated with.</param>
        /// <param name="componentType">Type of component.</param>
        /// <param name="otherEndKnows">True if the other end knows about us.</param>
        private void SetOtherEndKnowsAboutUs(string ipAddress, NetworkComponentType componentType, bool otherEndKnows)
        {
            lock (this.m_dClientInformation)
            {
                AuthenticatingClientInformation authenticatingClientInformation;    // To get the client information.

                if (this.m_dClientInformation.TryGetValue(ipAddress + componentType, out authenticatingClientInformation))
                {
                    // The notification runs on a background task and takes this same lock, so it
                    // sees the value only after this lock is released.
                    authenticatingClientInformation.OtherEndKnowsAboutUs = otherEndKnows;
                    RaiseClientUpdated();
                }
                else
                {   // Add new authenticating client information.
                    this.m_dClientInformation.Add(ipAddress + componentType, new AuthenticatingClientInformation(ipAddress, componentType) { OtherEndKnowsAboutUs = otherEndKnows });
                    RaiseClientUpdated();
                }
            }
        }

        /// <summary>
        /// Ask for a password.
        /// </summary>
        /// <param name="ipAddress">The IP address to ask for a password for.</param>
        /// <param name="networkComponentType">The type of component to ask for a password for.</param>
        private void RaisePasswordNeeded(string ipAddress, NetworkComponentType networkComponentType)
        {
            // Copy to a local so a concurrent unsubscribe cannot null it between the check and the
            // call.
            EventHandler<PasswordNeededEventArgs> anEvent = this.m_PasswordNeededEv;
            if (anEvent != null)
                anEvent(this, new PasswordNeededEventArgs(ipAddress, networkComponentType));
            else
                traceSource.TraceEvent(TraceEventType.Error, 0, "RaisePasswordNeeded: No way to get a password for machine {0} component {1}", ipAddress, networkComponentType);
        }

        /// <summary>
        /// Add or update a password to the password cache.
        /// </summary>
        /// <param name="ipAddress">The IP address the password applies to.</param>
        /// <param name="componentType">The type of component the password applies to.</param>
        /// <param name="password">The password to add.</param>
        public void AddOrReplacePassword(string ipAddress, NetworkComponentType componentType, string password)
        {
            lock (this.m_dClientInformation)
            {
                AuthenticatingClientInformation authenticatingClientInformation;    // To get the client information.

                if (this.m_dClientInformation.TryGetValue(ipAddress + componentType, out authenticatingClientInformation))
                {   // Update any existing password.
                    // Replaces any earlier password. It is used on the next
                    // AuthenticateWithComponent call, not on one already in progress.
                    authenticatingClientInformation.UserEnteredPassword = password;
                    RaiseClientUpdated();
                }
                else
                {   // Add the password.
                    this.m_dClientInformation.Add(ipAddress + componentType, new AuthenticatingClientInformation(ipAddress, componentType) { UserEnteredPassword = password });
                    RaiseClientUpdated();
                }
            }
        }

        /// <summary>
        /// Get the entered password for an ipaddress/component if it is stored.
        /// </summary>
        /// <param name="ipAddress">The IP address we want to authenticated with.</param>
        /// <param name="componentType">Type of component.</param>
        /// <returns>The password passed in if it is available.</returns>
        private string GetEnteredPassword(string ipAddress, NetworkComponentType componentType)
        {
            lock (this.m_dClientInformation)
            {
                AuthenticatingClientInformation authenticatingClientInformation;    // To get client information.

                if (this.m_dClientInformation.TryGetValue(ipAddress + componentType, out authenticatingClientInformation))
                {
                    // May be null even when an entry exists, if no password was ever set for it.
                    return authenticatingClientInformation.UserEnteredPassword;
                }
            }
            return null;
        }

        /// <summary>
        /// Get a client for IP addres and component - if it does not exist create a client.
        /// </summary>
        /// <param name="ipAddress">IP address for client.</param>
        /// <param name="componentType">Component type for client.</param>
        /// <returns>Authentication client for IP address and component.</returns>
        private DuplexManagedClient<IAuthenticationService, IAuthenticationServiceCallback> GetClientForComponent(string ipAddress, NetworkComponentType componentType)
        {
            // Set when a stale client was dropped but no replacement could be registered, so
            // subscribers still hear about the removal.
            bool clientRemoved = false;     // True if we have removed a client.

            lock (this.m_dClients)
            {
                DuplexManagedClient<IAuthenticationService, IAuthenticationServiceCallback> existingClient;    // Dummy variable for TryGetValue.

                if (this.m_dClients.TryGetValue(ipAddress + componentType, out existingClient))
                {   // We already have a client to return.
                    // Only a connected client is returned; a broken one is replaced rather than
                    // reused.
                    if (existingClient.ConnectedOk)
                    {
                        return existingClient;
                    }
                    // Client is there but has faulted or closed - don't give up, just try to close it.
                    try
                    {
                        // Close can fire HasFaultedOrClosed, whose handler locks m_dClients again.
                        // This thread already holds that lock, so it re-enters.
                        existingClient.Close();
                    }
                    catch (Exception ex)
                    {
                        traceSource.TraceEvent(TraceEventType.Error, 0, "GetClientForComponent: Exception closing old client {0}", ex);
                    }
                    // Removed even if Close threw, so a new client can be added under the same key
                    // below.
                    this.m_dClients.Remove(ipAddress + componentType);   // Remove the old client.
                    clientRemoved = true;
                }
                // Get the end point and create a new client.
                Uri endPointUri = NetworkDatabaseLib.NetworkDatabase.Instance.FindEndpoint(typeof(IAuthenticationService).ToString(), Uri.UriSchemeNetTcp,
                                        componentType, ipAddress);  // Find endpoint to call service.
                if (endPointUri != null)
                {   // Found end point - create client.
                    traceSource.TraceEvent(TraceEventType.Information, 0, "Found authenication service on {0}", endPointUri.AbsoluteUri);
                    // Constructing the client attempts the connection, so ConnectedOk can be
                    // checked immediately.
                    existingClient = new DuplexManagedClient<IAuthenticationService, IAuthenticationServiceCallback>(new global::NetworkAuthentication.AuthenticationServiceCallback(), endPointUri, null);
                    if (existingClient.ConnectedOk)
                    {
                        // The handler is attached only to clients that are kept, so only
                        // registered clients remove themselves from the dictionaries when they
                        // fault or close.
                        existingClient.HasFaultedOrClosed += new EventHandler(OnClientFaultedOrClosed);     // Add handler to defunct the client when it expires.
                        this.m_dClients.Add(ipAddress + componentType, existingClient); // Update dictionary of currently executing clients.
                        return existingClient;
                    }
                    // A client that failed to connect is closed and dropped without being added,
                    // and no update is raised even if an older client was removed.
                    existingClient.Close();
                    return null;
                }
            }
            if (clientRemoved)
            {
                // Raised outside the lock; the notification itself runs asynchronously.
                RaiseClientUpdated();
            }
            return null;    // No happy client.
        }

        /// <summary>
        /// Raise ClientsUpdated on a background task.
        /// </summary>
        private void RaiseClientUpdated()
        {
            // Notification always runs on a background task. Callers may hold the
            // m_dClientInformation lock, which this task takes to snapshot the values.
            Task.Run(() =>
            {
                try
                {
                    ThreadManager.AddAndSetDebugName("RaiseClientsUpdated");
                    EventHandler<AuthenticationClientsUpdatedEventArgs> handler = this.m_ClientsUpdatedEv;
                    if (handler != null)
                    {
                        List<AuthenticatingClientInformation> clients;
                        lock (m_dClientInformation)
                            clients = m_dClientInformation.Values.ToList();

                        handler(this, new AuthenticationClientsUpdatedEventArgs(clients));
                    }
                }
                catch (Exception ex)
                {
                    traceSource.TraceEvent(TraceEventType.Error, 0, "RaiseClientsUpdated: Exception: {0}", ex);
                    // Rethrowing from an unobserved task does not crash the process by default on
                    // .NET 4.5. The rethrow only makes the fault visible to whatever observes task
                    // exceptions.
                    if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                        throw;
                }
                finally
                {
                    ThreadManager.ClearDebugName();
                }
            });
        }
        #endregion
        #endregion

        #region Diagnostic commands
        /// <summary>
        /// Add terminal based diag commands for this component.
        /// </summary>
        /// <remarks>
        /// The base level commands are:
        /// 
        /// Network
        ///     AuthClient
        ///         Authenticate
        ///         Information
        ///         Clients
        ///         Password
        ///         ClearPassword
        /// </remarks>
        public void AddTerminalCommands()
        {
            // FindOrAddLevel shares one "Network" level with other components. Creating a second
            // instance would add a second AuthClient level under it.
            CmdLevel networkLevel = Singleton<Interp>.Instance.FindOrAddLevel("Network", "Network commands.");
            CmdLevel authenticationClientLevel = new CmdLevel("AuthClient", "Authentication Client - authenticate with antother machine/component.");
            authenticationClientLevel.AddCmd(new Cmd("Authenticate", "Authenticate with a component on another machine.", Diag_Authenticate, new MandatoryArgument("ipAddress", "IP Address to authenticate with.")));
            authenticationClientLevel.AddCmd(new Cmd("Information", "Show information on all clients", Diag_ShowInformation));
            authenticationClientLevel.AddCmd(new Cmd("Clients", "Show information on all clients", Diag_ShowClients));
            authenticationClientLevel.AddCmd(new Cmd("Password", "Show/Enter a password to use when connecting instead of prompting for a password.",
                Diag_ShowAndSetPassword, new OptionalArgument("password", "Password to use when connecting")));
            authenticationClientLevel.AddCmd(new Cmd("ClearPassword", "Clears the password and return to prompting for a password.", Diag_ClearPassword));
            networkLevel.AddCmd(authenticationClientLevel);
        }

        /// <summary>
        /// Show our information.
        /// </summary>
        private void Diag_ShowInformation()
        {
            Console.WriteLine("Client information:");
            Console.WriteLine();

            // The entries are copied under the lock and listed after it is released, because
            // GetClientStatus takes the m_dClients lock.
            List<KeyValuePair<string, AuthenticatingClientInformation>> entries;
            lock (m_dClientInformation)
                entries = m_dClientInformation.ToList();
            foreach (KeyValuePair<string, AuthenticatingClientInformation> kvp in entries)
            {
                Console.WriteLine("  Client information key [{0}] ", kvp.Key);
                // The status comes from m_dClients, so an information entry can show "No
                // Client." once its connection has gone.
                Console.WriteLine("  Current client status: {0}", GetClientStatus(kvp.Key));
                kvp.Value.Show("    ");
                Console.WriteLine();
            }
        }

        /// <summary>
        /// Get client Status.
        /// </summary>
        /// <param name="key">Key to check.</param>
        /// <returns>A string representing the current state of the client.</returns>
        private string GetClientStatus(string key)
        {
            DuplexManagedClient<IAuthenticationService, IAuthenticationServiceCallback> client;

            lock (m_dClients)
            {
                m_dClients.TryGetValue(key, out client);
            }

            if (client != null)
            {
                if (!client.ConnectedOk)
                {
                    return "Client not connected.";
                }
                return "Client connected OK";
            }
            return "No Client.";
        }

        /// <summary>
        /// Show our clients.
        /// </summary>
        private void Diag_ShowClients()
        {
            Console.WriteLine("Clients:");
            Console.WriteLine();

            lock (m_dClients)
            {
                foreach (KeyValuePair<string, DuplexManagedClient<IAuthenticationService, IAuthenticationServiceCallback>> kvp in m_dClients)
                {
                    Console.WriteLine("  {0}'s client:", kvp.Key);
                    kvp.Value.Show("    ");
                    Console.WriteLine();
                }
            }
        }

        /// <summary>
        /// Authenticate with a component.
        /// </summary>
        /// <param name="arguments">IP address of component.</param>
        private void Diag_Authenticate(UserArgumentValues arguments)
        {
            string ipAddress;
            arguments.GetValueForArgument("ipAddress", out ipAddress);

            int? connectionIndex;
            // The diag command always targets the logging service component type.
            bool authenticationOk = AuthenticateWithComponent(ipAddress, NetworkComponentType.NC_DDC_LOGGING_SERVICE, out connectionIndex);

            // The connection index prints empty when it is null.
            Console.WriteLine("Authenticate returned {0} with connection index {1}", authenticationOk, connectionIndex);
        }
        /// <summary>
        /// Show/set password we use instead of prompting for a password.
        /// </summary>
        /// <param name="arguments">Zero arguments = current status, One argument = new password.</param>
        private void Diag_ShowAndSetPassword(UserArgumentValues arguments)
        {
            if (arguments.ArgumentIsPresent("password"))
            {
                string newPassword;
                arguments.GetValueForArgument("password", out newPassword);

                // Used only when a remote asks for a password and none is stored for that pair. It
                // then replaces the prompt via AddOrReplacePassword.
                passwordOption = newPassword;
            }

            if (passwordOption == null)
            {
                Console.WriteLine("No diag password set. Will prompt for a password.");
            }
            else
            {
                Console.WriteLine("Diag password set to \"{0}\". This will be used rather than prompting for a password.", passwordOption);
            }
        }
        /// <summary>
        /// Remove the diag password.
        /// </summary>
        private void Diag_ClearPassword()
        {
            // Passwords already copied into client information are kept and are still tried on
            // later attempts.
            passwordOption = null;
            Console.WriteLine("Diag password cleared. Will prompt for password.");
        }
        #endregion
    }
}
