using PRIRORA.CmdInterp;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.NetworkServiceManagerLib;
using PRIRORA.NetworkUtils;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;

namespace PRIRORA.NetworkAuthentication
{
    /// <summary>
    /// Construction does more than set fields: it loads the saved password, registers console
    /// commands and starts the status timer. For that reason the class is reached through the
    /// lazily created Instance.
    /// </summary>
    public class AuthenticationDatabase
    {
        /// <summary>
        /// Raised from a thread-pool task after a change, so handlers run outside the dictionary
        /// lock, possibly at the same time as each other and after later changes have already
        /// happened. Handlers should read fresh data with GetAuthenticatingClients rather than
        /// assume a particular state.
        /// </summary>
        public event EventHandler AuthenticationDatabaseUpdated;

        /// <summary>
        /// Adds a component type whose clients skip the password. The set ignores duplicates, so
        /// adding the same type twice is harmless, and only key requests made after the call are
        /// affected.
        /// </summary>
        public void SetAutoConnectForComponentType(NetworkComponentType componentType)
        {
            lock (autoConnectComponentTypeSet)
            {
                autoConnectComponentTypeSet.Add(componentType);
            }
        }

        /// <summary>
        /// Takes the set's own lock. Callers such as GetKeyForIpAddress already hold the dictionary
        /// lock, so whenever both locks are held the dictionary lock is taken first.
        /// </summary>
        private bool ContainsAutoConnectComponentType(NetworkComponentType componentType)
        {
            bool isPresent;
            lock (autoConnectComponentTypeSet)
            {
                isPresent = autoConnectComponentTypeSet.Contains(componentType);
            }

            return isPresent;
        }

        /// <summary>
        /// Records the bad IP address reported for a client, creating the record if none exists
        /// yet. The value then stays on the record until the record is removed by Unsubscribe,
        /// disconnection or reaping.
        /// </summary>
        public void SetBadIpAddress(string ipAddress, NetworkComponentType networkComponentType, string badIpAddress)
        {
            lock (authenticatingSubscriberInformationDictionary)
            {
                var key = $"{ipAddress}{networkComponentType}";

                if (authenticatingSubscriberInformationDictionary.TryGetValue(key, out AuthenticatingSubscriberInformation authenticatingSubscriberInformation))
                {
                    authenticatingSubscriberInformation.BadIpAddress = badIpAddress;
                    RaiseAuthenticationDatabaseUpdated();
                }
                else
                {
                    var subInformation = new AuthenticatingSubscriberInformation(ipAddress, networkComponentType);
                    subInformation.BadIpAddress = badIpAddress;
                    authenticatingSubscriberInformationDictionary.Add(key, subInformation);
                    RaiseAuthenticationDatabaseUpdated();
                }
            }
        }

        /// <summary>
        /// Registers or refreshes a client session. A repeat call with the same session id changes
        /// nothing but still raises the update event. A new session id wipes acceptance, connection
        /// index, password attempt and key, so the client must authenticate again.
        /// </summary>
        public void Subscribe(string ipAddress, NetworkComponentType networkComponentType, int sessionId)
        {
            lock (authenticatingSubscriberInformationDictionary)
            {
                var key = $"{ipAddress}{networkComponentType}";

                if (authenticatingSubscriberInformationDictionary.TryGetValue(key, out AuthenticatingSubscriberInformation authenticatingSubscriberInformation))
                {
                    // Only a changed session id resets state; BadIpAddress, WeKnowAboutThem and
                    // the password-needed reason survive either way.
                    if (authenticatingSubscriberInformation.SessionId != sessionId)
                    {
                        authenticatingSubscriberInformation.ConnectionAccepted = false;
                        authenticatingSubscriberInformation.ConnectionIndex = null;
                        authenticatingSubscriberInformation.PasswordAttempt = null;
                        authenticatingSubscriberInformation.Key = null;
                        authenticatingSubscriberInformation.SessionId = sessionId;
                    }

                    RaiseAuthenticationDatabaseUpdated();
                }
                else
                {
                    var subInformation = new AuthenticatingSubscriberInformation(ipAddress, networkComponentType);
                    subInformation.SessionId = sessionId;
                    authenticatingSubscriberInformationDictionary.Add(key, subInformation);
                    RaiseAuthenticationDatabaseUpdated();
                }
            }
        }

        /// <summary>
        /// Used by the status timer. Unknown keys are ignored, so a record that was reaped or
        /// unsubscribed between the poll and this call is not recreated.
        /// </summary>
        private void SetConnectionProblem(string authenticatingSubscriberInformationKey, bool connectionProblem)
        {
            lock (authenticatingSubscriberInformationDictionary)
            {
                if (authenticatingSubscriberInformationDictionary.TryGetValue(authenticatingSubscriberInformationKey,
                                                                              out AuthenticatingSubscriberInformation authenticatingSubscriberInformation))
                {
                    authenticatingSubscriberInformation.ConnectionProblem = connectionProblem;
                    RaiseAuthenticationDatabaseUpdated();
                }
            }
        }

        /// <summary>
        /// The console ALlow command reads and changes the same field.
        /// </summary>
        public bool RemoteConnectionsAllowed()
        {
            return m_RemoteConnectionsAllowed;
        }

        public void SetRemoteConnectionsAllowed(bool state)
        {
            m_RemoteConnectionsAllowed = state;
        }

        /// <summary>
        /// The event is raised on a pool thread, so callers holding the dictionary lock never run
        /// handlers under it, and a handler that blocks cannot stall authentication. The method is
        /// virtual so a subclass can change how notification happens.
        /// </summary>
        protected virtual void RaiseAuthenticationDatabaseUpdated()
        {
            Task.Run(() => { SafeRaiseAuthenticationDatabaseUpdated(); });
        }

        /// <summary>
        /// Returns clones taken under the lock, so callers can inspect the list without holding the
        /// lock and later changes do not show up in it.
        /// </summary>
        public IEnumerable<AuthenticatingSubscriberInformation> GetAuthenticatingClients()
        {
            var authenticatingClients = new List<AuthenticatingSubscriberInformation>();

            lock (authenticatingSubscriberInformationDictionary)
            {
                authenticatingClients.AddRange(authenticatingSubscriberInformationDictionary.Select(kvp => (AuthenticatingSubscriberInformation)kvp.Value.Clone()));
            }

            return authenticatingClients;
        }

        /// <summary>
        /// Draws four bytes from the cryptographic random generator and reinterprets them as an
        /// int, so any value is possible, including zero and negatives. For example, bytes 01 00 00
        /// 00 give 1 on a little-endian machine.
        /// </summary>
        private int GenerateKey()
        {
            var keyBytes = new byte[sizeof(int)];
            using (var rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(keyBytes);
            }

            return BitConverter.ToInt32(keyBytes, 0);
        }

        /// <summary>
        /// Internal out-parameter form. It reports false, with key set to 0, when there is no
        /// record or the record has no key, so a stored key of 0 can still be told apart from no
        /// key.
        /// </summary>
        private bool GetKeyForIpAddress(string ipAddress, NetworkComponentType networkComponentType, out int key)
        {
            lock (authenticatingSubscriberInformationDictionary)
            {
                var authenticationDictionaryKey = $"{ipAddress}{networkComponentType}";

                if (authenticatingSubscriberInformationDictionary.TryGetValue(authenticationDictionaryKey, out AuthenticatingSubscriberInformation authenticatingSubscriberInformation))
                {
                    if (authenticatingSubscriberInformation.Key != null)
                    {
                        key = authenticatingSubscriberInformation.Key.Value;
                        return true;
                    }
                }

                key = 0;
                return false;
            }
        }

        /// <summary>
        /// Stores a key for the client, creating the record if it is missing. Only
        /// GenerateAndSetKeyForIpAddress calls it, and only after acceptance has been checked.
        /// </summary>
        private void SetKeyForIpAddress(string ipAddress, NetworkComponentType networkComponentType, int key)
        {
            lock (authenticatingSubscriberInformationDictionary)
            {
                var authenticationDictionaryKey = $"{ipAddress}{networkComponentType}";

                if (authenticatingSubscriberInformationDictionary.TryGetValue(authenticationDictionaryKey, out AuthenticatingSubscriberInformation authenticatingSubscriberInformation))
                {
                    authenticatingSubscriberInformation.Key = key;
                    RaiseAuthenticationDatabaseUpdated();
                }
                else
                {
                    var newAuthenticatingSubscriberInformation = new AuthenticatingSubscriberInformation(ipAddress, networkComponentType);
                    newAuthenticatingSubscriberInformation.Key = key;
                    authenticatingSubscriberInformationDictionary.Add(authenticationDictionaryKey, newAuthenticatingSubscriberInformation);
                    RaiseAuthenticationDatabaseUpdated();
                }
            }
        }

        /// <summary>
        /// Reloads the saved password first, so the value on disk at the time of the check is used.
        /// If loading fails, the in-memory password is kept. The attempt is recorded on the
        /// client's record for display, then compared with the password using ordinal,
        /// case-sensitive string equality.
        /// </summary>
        private bool SetPasswordForIpAddress(string ipAddress, NetworkComponentType networkComponentType, string password)
        {
            // Load catches and logs its own failures and rethrows only when the process is set to
            // terminate on unhandled exceptions, so this catch sees only that case.
            try
            {
                Load();
            }
            catch (Exception ex)
            {
                TraceSource.TraceEvent(TraceEventType.Error, 0, $"A problem occurred while reading the system password. {ex}");
            }

            lock (authenticatingSubscriberInformationDictionary)
            {
                var authenticationDictionaryKey = $"{ipAddress}{networkComponentType}";

                if (authenticatingSubscriberInformationDictionary.TryGetValue(authenticationDictionaryKey,
                                                                              out AuthenticatingSubscriberInformation authenticatingSubscriberInformation))
                {
                    authenticatingSubscriberInformation.PasswordAttempt = password;
                }
                else
                {
                    var newAuthenticatingSubscriberInformation = new AuthenticatingSubscriberInformation(ipAddress, networkComponentType);
                    newAuthenticatingSubscriberInformation.PasswordAttempt = password;
                    authenticatingSubscriberInformationDictionary.Add(authenticationDictionaryKey, newAuthenticatingSubscriberInformation);
                }
            }

            // Raised after the lock is released; the comparison result does not depend on the
            // event.
            RaiseAuthenticationDatabaseUpdated();

            return password == m_Password;
        }

        /// <summary>
        /// Setting the password writes it to the configuration file straight away. Reading it does
        /// not reload from the file, unlike the password checks.
        /// </summary>
        public string Password
        {
            get => m_Password;
            set
            {
                m_Password = value;
                Save();
            }
        }

        /// <summary>
        /// Lazy&lt;T&gt; with default settings constructs the instance once, in a thread-safe way,
        /// on first access.
        /// </summary>
        public static AuthenticationDatabase Instance => ms_Me.Value;

        /// <summary>
        /// Valid only when a key has been stored for that IP and type and equals the given value.
        /// With no stored key the result is false, even for a caller key of 0.
        /// </summary>
        public bool CheckKeyValidity(string ipAddress, NetworkComponentType networkComponentType, int key)
        {
            return GetKeyForIpAddress(ipAddress, networkComponentType, out int trueKey) && key == trueKey;
        }

        /// <summary>
        /// False when no record exists for the IP and type.
        /// </summary>
        private bool ClientAllowedToConnect(string ipAddress, NetworkComponentType networkComponentType)
        {
            lock (authenticatingSubscriberInformationDictionary)
            {
                var authenticationDictionaryKey = $"{ipAddress}{networkComponentType}";

                if (authenticatingSubscriberInformationDictionary.TryGetValue(authenticationDictionaryKey, out AuthenticatingSubscriberInformation authenticatingSubscriberInformation))
                {
                    return authenticatingSubscriberInformation.ConnectionAccepted;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns a fresh key only when the record is accepted; otherwise it returns null and
        /// stores nothing. Each successful call replaces any earlier key.
        /// </summary>
        private int? GenerateAndSetKeyForIpAddress(string ipAddress, NetworkComponentType networkComponentType)
        {
            if (ClientAllowedToConnect(ipAddress, networkComponentType))
            {
                var keyToSet = GenerateKey();
                SetKeyForIpAddress(ipAddress, networkComponentType, keyToSet);
                return keyToSet;
            }

            return null;
        }

        /// <summary>
        /// Passwordless key request; an existing key is returned as is. Otherwise, when no password
        /// is needed, auto-connect types and machines in our network group are accepted on the
        /// spot. A client that is neither still gets a key only if it was accepted earlier, for
        /// example from the console. When a password is needed the result is null, and the client
        /// must use GetKeyForIpAddressWithPassword.
        /// </summary>
        public int? GetKeyForIpAddress(string ipAddress, NetworkComponentType networkComponentType)
        {
            // Monitor locks are reentrant, so the nested calls below that take this lock again do
            // not deadlock. The whole check-then-generate sequence is therefore atomic with
            // respect to other dictionary users.
            lock (authenticatingSubscriberInformationDictionary)
            {
                if (GetKeyForIpAddress(ipAddress, networkComponentType, out int key))
                {
                    return key;
                }

                // if the password is empty string or null we don't need a password 
                if (!IsPasswordNeeded(ipAddress, networkComponentType))
                {
                    if (ContainsAutoConnectComponentType(networkComponentType))
                    {
                        AllowConnection(ipAddress, networkComponentType);
                    }

                    // Both checks are repeated here because IsPasswordNeeded returns only a
                    // boolean, not which rule applied.
                    if (NetworkDatabaseLib.NetworkDatabase.Instance.MachineInSameNetworkGroupAsUs(ipAddress))
                    {
                        AllowConnection(ipAddress, networkComponentType);
                    }

                    return GenerateAndSetKeyForIpAddress(ipAddress, networkComponentType);
                }
            }

            return null;
        }

        /// <summary>
        /// Null both when the record is missing and when no index is assigned.
        /// </summary>
        public int? GetConnectionIndex(string ipAddress, NetworkComponentType networkComponentType)
        {
            int? connectionIndex = null;

            lock (authenticatingSubscriberInformationDictionary)
            {
                var authenticatingSubscriberInformationDictionaryKey = $"{ipAddress}{networkComponentType}";

                if (authenticatingSubscriberInformationDictionary.TryGetValue(authenticatingSubscriberInformationDictionaryKey, out AuthenticatingSubscriberInformation authInfo))
                {
                    if (authInfo.ConnectionIndex != null)
                    {
                        connectionIndex = authInfo.ConnectionIndex.Value;
                    }
                }
            }

            return connectionIndex;
        }

        /// <summary>
        /// Clears the index but keeps the record, so a later closure of this client's channel reaps
        /// the record rather than flagging it. The update event is raised even when no record was
        /// found.
        /// </summary>
        public void ReleaseConnectionIndex(string ipAddress, NetworkComponentType networkComponentType)
        {
            lock (authenticatingSubscriberInformationDictionary)
            {
                var authenticatingSubscriberInformationDictionaryKey = $"{ipAddress}{networkComponentType}";

                if (authenticatingSubscriberInformationDictionary.TryGetValue(authenticatingSubscriberInformationDictionaryKey, out AuthenticatingSubscriberInformation authInfo))
                {
                    authInfo.ConnectionIndex = null;
                    TraceSource.TraceEvent(TraceEventType.Information, 0, "Slot released for IP address {0} component {1}", ipAddress, networkComponentType);
                }
            }

            RaiseAuthenticationDatabaseUpdated();
        }

        /// <summary>
        /// Drops both the record and the stored callback channel under the same key, so later
        /// status polls no longer contact this client.
        /// </summary>
        public void Unsubscribe(string ipAddress, NetworkComponentType networkComponentType)
        {
            lock (authenticatingSubscriberInformationDictionary)
            {
                authenticatingSubscriberInformationDictionary.Remove($"{ipAddress}{networkComponentType}");
            }

            m_OperationContextManager.RemoveOperationContext($"{ipAddress}{networkComponentType}");
            RaiseAuthenticationDatabaseUpdated();
        }

        public bool AreWeKnownAbout(string ipAddress, NetworkComponentType networkComponentType)
        {
            // NOTE: This test doesn't check that the subscriber is still talking to us but we use this test
            // so we know that the data we are sending is relevant to the other side 
            // (for instance say they once had an ip address of someone we know but in the meantime
            // that ip address is no longer allocated to someone known, or vice versa!)

            bool weKnowAboutThem = NetworkDatabaseLib.NetworkDatabase.Instance.GetNetworkGroup(ipAddress) != null;
            // Whether the machine is known is decided once, outside the lock, from whether the
            // network database has a group for the IP. generateWarning holds the decision to log
            // so the trace happens after the lock is released.
            bool generateWarning = false;

            lock (authenticatingSubscriberInformationDictionary)
            {
                var authenticatingSubscriberInformationDictionaryKey = $"{ipAddress}{networkComponentType}";

                if (authenticatingSubscriberInformationDictionary.TryGetValue(authenticatingSubscriberInformationDictionaryKey,
                                                                              out AuthenticatingSubscriberInformation weSubscriber))
                {
                    // If the network state of the remote has changed we want to disconnect it,
                    // but we'll get a few requests if they only change occasionally
                    if (weSubscriber.WeKnowAboutThem != null && weKnowAboutThem != weSubscriber.WeKnowAboutThem)
                    {
                        // Example of a flip: the recorded value is true and now it is false, so a
                        // warning is logged once. The stored value is then updated, so the next
                        // identical answer does not warn again.
                        generateWarning = true;
                    }

                    weSubscriber.WeKnowAboutThem = weKnowAboutThem;
                }
                else
                {
                    // We're not subscribed to this subscriber so we don't actually know
                    // anything, but we add them to the list so we can test this more thoroughly
                    weSubscriber = new AuthenticatingSubscriberInformation(ipAddress, networkComponentType) { WeKnowAboutThem = weKnowAboutThem };
                    authenticatingSubscriberInformationDictionary.Add(authenticatingSubscriberInformationDictionaryKey, weSubscriber);

                    // A first-time caller that is unknown is warned about straight away; a
                    // first-time caller that is known is not.
                    if (weKnowAboutThem == false)
                    {
                        generateWarning = true;
                    }
                }

                // Raised on every call, even when nothing changed.
                RaiseAuthenticationDatabaseUpdated();
            }

            if (generateWarning)
            {
                TraceSource.TraceEvent(TraceEventType.Warning, 0,
                                       $"Machine {ipAddress} component {networkComponentType} asks if we know about" +
                                       $" them and we {(weKnowAboutThem ? "Do" : "Don't")}");
            }

            return weKnowAboutThem;
        }

        /// <summary>
        /// Password key request; an existing key is returned without checking the password.
        /// Otherwise a correct password still yields null until the record has been accepted, so
        /// password and acceptance are separate gates. A wrong password returns null, and the
        /// attempt stays recorded on the record.
        /// </summary>
        public int? GetKeyForIpAddressWithPassword(string ipAddress, NetworkComponentType networkComponentType, string password)
        {
            lock (authenticatingSubscriberInformationDictionary)
            {
                if (GetKeyForIpAddress(ipAddress, networkComponentType, out int key))
                {
                    return key;
                }

                if (SetPasswordForIpAddress(ipAddress, networkComponentType, password))
                {
                    return GenerateAndSetKeyForIpAddress(ipAddress, networkComponentType);
                }
            }

            return null;
        }

        /// <summary>
        /// Stores the human-readable answer shown in the subscriber list, creating the record if
        /// needed.
        /// </summary>
        private void SetPasswordNeededForIpAddress(string ipAddress, NetworkComponentType componentType, string reason)
        {
            lock (authenticatingSubscriberInformationDictionary)
            {
                var authenticationDictionaryKey = $"{ipAddress}{componentType}";

                if (authenticatingSubscriberInformationDictionary.TryGetValue(authenticationDictionaryKey, out AuthenticatingSubscriberInformation authenticatingSubscriberInformation))
                {
                    authenticatingSubscriberInformation.WeRequirePasswordFromClient = reason;
                    RaiseAuthenticationDatabaseUpdated();
                }
                else
                {
                    authenticatingSubscriberInformation = new AuthenticatingSubscriberInformation(ipAddress, componentType);
                    authenticatingSubscriberInformation.WeRequirePasswordFromClient = reason;
                    authenticatingSubscriberInformationDictionary.Add(authenticationDictionaryKey, authenticatingSubscriberInformation);
                }
            }
        }

        /// <summary>
        /// Rules are checked in order and the first match wins: empty password, auto-connect
        /// component type, then same network group; a password is needed only when none applies.
        /// Each outcome's reason is written to the client's record, so calling this creates a
        /// record for a client not seen before.
        /// </summary>
        public bool IsPasswordNeeded(string ipAddress, NetworkComponentType componentType)
        {
            // if we haven't got a password set we don't need a password (obviously)
            if (string.IsNullOrEmpty(Password))
            {
                SetPasswordNeededForIpAddress(ipAddress, componentType, "No (because the password is an empty string).");
                return false;
            }

            // Auto connect component types can auto connect to us
            if (ContainsAutoConnectComponentType(componentType))
            {
                SetPasswordNeededForIpAddress(ipAddress, componentType, "No (because this is an auto connect component type).");
                return false;
            }

            // Other networks in the same network group as us can auto connect to us
            if (NetworkDatabaseLib.NetworkDatabase.Instance.MachineInSameNetworkGroupAsUs(ipAddress))
            {
                SetPasswordNeededForIpAddress(ipAddress, componentType, "No (they are in the same network group as us).");
                return false;
            }

            SetPasswordNeededForIpAddress(ipAddress, componentType, "Yes");
            return true;
        }

        /// <summary>
        /// Same as the password step of GetKeyForIpAddressWithPassword: it reloads the saved
        /// password, records the attempt and reports whether it matches. It neither accepts the
        /// client nor creates a key.
        /// </summary>
        public bool CheckPasswordValidity(string ipAddress, NetworkComponentType componentType, string password)
        {
            return SetPasswordForIpAddress(ipAddress, componentType, password);
        }

        /// <summary>
        /// Marks the client accepted so its next key request generates a key. The connection index
        /// is always overwritten, so a call without an index clears any earlier one, and a later
        /// channel closure then reaps the record.
        /// </summary>
        public void AllowConnection(string ipAddress, NetworkComponentType networkComponentType, int? connectionIndex = null)
        {
            lock (authenticatingSubscriberInformationDictionary)
            {
                var authenticationDictionaryKey = $"{ipAddress}{networkComponentType}";

                if (authenticatingSubscriberInformationDictionary.TryGetValue(authenticationDictionaryKey, out AuthenticatingSubscriberInformation authenticatingSubscriberInformation))
                {
                    authenticatingSubscriberInformation.ConnectionAccepted = true;
                    authenticatingSubscriberInformation.ConnectionIndex = connectionIndex;
                    RaiseAuthenticationDatabaseUpdated();
                }
                else
                {
                    authenticatingSubscriberInformation = new AuthenticatingSubscriberInformation(ipAddress, networkComponentType);
                    authenticatingSubscriberInformation.ConnectionAccepted = true;
                    authenticatingSubscriberInformation.ConnectionIndex = connectionIndex;
                    authenticatingSubscriberInformationDictionary.Add(authenticationDictionaryKey, authenticatingSubscriberInformation);
                    RaiseAuthenticationDatabaseUpdated();
                }
            }
        }

        /// <summary>
        /// Hosts the authentication service contract over the net.pipe and net.tcp URI schemes.
        /// </summary>
        public void StartAuthenticationService()
        {
            var authenticationService = new SplitPerSessionManagedService(typeof(AuthenticationService),
                                                                          typeof(IAuthenticationService),
                                                                          new[] { Uri.UriSchemeNetPipe, Uri.UriSchemeNetTcp });
            authenticationService.OpenService();
        }

        /// <summary>
        /// Order matters. The removal handler is hooked before any channel can be stored, and the
        /// saved password replaces the built-in default before commands can show it. The one-shot
        /// timer starts last; its first poll comes ten seconds later, after the field has been
        /// assigned.
        /// </summary>
        public AuthenticationDatabase()
        {
            m_OperationContextManager.OperationContextRemoved += OnRemoveClosedOrFaultedSubscriber;
            Load();
            SetupCommands();
            statusCheckTimer = new Timer(SyncCallback, null, statusCheckRate, Timeout.InfiniteTimeSpan);
        }

        /// <summary>
        /// Runs when the context manager drops a closed or faulted callback channel. e.Key is the
        /// same IP-plus-type string used for the dictionary.
        /// </summary>
        private void OnRemoveClosedOrFaultedSubscriber(object sender, OperationContextManager<string, IAuthenticationServiceCallback>.OperationContextRemovedEventArgs e)
        {
            lock (authenticatingSubscriberInformationDictionary)
            {
                if (authenticatingSubscriberInformationDictionary.TryGetValue(e.Key, out AuthenticatingSubscriberInformation subInfo))
                {
                    TraceSource.TraceEvent(TraceEventType.Information, 0, "RemoveClosedOrFaultedSubscribers processing machine IP {0}, remote index {1}",
                                           subInfo.IpAddress, subInfo.ConnectionIndex?.ToString(CultureInfo.InvariantCulture) ?? "null");
                    if (subInfo.ConnectionIndex == null)
                    {
                        // We're reaping if we've no more connections to this machine with this component type (we can reconnect a bit later if we need to).
                        authenticatingSubscriberInformationDictionary.Remove(e.Key);
                    }
                    else
                    {
                        // We'll mark it as having a connection problem if this remote still has connections so we know not to try too hard when reconnecting.
                        subInfo.ConnectionProblem = true;
                    }
                }
            }

            RaiseAuthenticationDatabaseUpdated();
        }

        /// <summary>
        /// componentType is appended as text, so it must match the enum's ToString output for the
        /// key to line up with the dictionary records.
        /// </summary>
        public void StoreOperationContext(string ipAddress, string componentType)
        {
            m_OperationContextManager.StoreCurrentOperationContext(ipAddress + componentType);
        }

        /// <summary>
        /// Asks a client to disconnect over its callback channel, after first clearing the
        /// connection index. If the callback succeeds, the record stays in place. If there is no
        /// stored channel or the call fails, the channel is aborted where possible and the record
        /// is removed here.
        /// </summary>
        public void RequestDisconnection(string ipAddress, string networkComponentType)
        {
            lock (authenticatingSubscriberInformationDictionary)
            {
                if (authenticatingSubscriberInformationDictionary.TryGetValue(ipAddress + networkComponentType, out AuthenticatingSubscriberInformation info))
                {
                    info.ConnectionIndex = null;
                }
            }

            var operationContext = m_OperationContextManager.GetOperationContext(ipAddress + networkComponentType);
            var requestedDisconnectionOk = false;

            try
            {
                if (operationContext != null)
                {
                    try
                    {
                        // Passes our main IP address and our own component type as the identity of
                        // the machine asking for the disconnection.
                        operationContext.GetCallbackChannel<IAuthenticationServiceCallback>().PleaseDisconnect(Singleton<HostNetworkInfo>.Instance.GetMainIpAddress(),
                                                                                                                NetworkDatabaseLib.NetworkDatabase.Instance.ComponentType.ToString());
                        requestedDisconnectionOk = true;
                    }
                    catch (Exception e1)
                    {
                        try
                        {
                            // Got a comms fault on the callback, this can happen when the remote has gone and destroyed the connection.
                            TraceSource.TraceEvent(TraceEventType.Warning, 0,
                                                   "RequestDisconnection: Call back to {0} to disconnect failed because {1}", ipAddress, e1.Message);
                            // Abort ends the channel at once, without the graceful close exchange
                            // that would fail on a broken connection.
                            operationContext.Channel.Abort();
                        }
                        catch (Exception e2)
                        {
                            TraceSource.TraceEvent(TraceEventType.Error, 0,
                                                   "RequestDisconnection: Failed to fault channel for {0} because {1}", ipAddress, e2);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                TraceSource.TraceEvent(TraceEventType.Warning, 0,
                                       "RequestDisconnection: Callback to subscriber {0} failed with exception: {1}",
                                       ipAddress, e);
            }

            // Reached when there was no stored channel or the request failed.
            if (!requestedDisconnectionOk)
            {
                lock (authenticatingSubscriberInformationDictionary)
                {
                    authenticatingSubscriberInformationDictionary.Remove(ipAddress + networkComponentType);
                }

                RaiseAuthenticationDatabaseUpdated();
            }
        }

        /// <summary>
        /// For each stored channel with callback version 1 or higher, calls CheckStatus. Success
        /// clears the record's ConnectionProblem flag and any exception sets it; older-version
        /// clients are left unchanged. A failing client does not stop the others from being polled.
        /// </summary>
        private void SyncCallback(object state)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("AuthenticationDatabase.CheckClientStatus");

                foreach (KeyValuePair<string, OperationContext> kvp in m_OperationContextManager.GetOperationContexts())
                {
                    try
                    {
                        if (kvp.Value.GetCallbackChannel<IAuthenticationServiceCallback>().AuthenticationCallbackVersion() >= 1)
                        {
                            string status =
                                kvp.Value.GetCallbackChannel<IAuthenticationServiceCallback>().CheckStatus(Singleton<HostNetworkInfo>.Instance.GetMainIpAddress(),
                                                                                                           NetworkDatabaseLib.NetworkDatabase.Instance.ComponentType.ToString());

                            if (TraceSource.Switch.ShouldTrace(TraceEventType.Verbose))
                            {
                                TraceSource.TraceEvent(TraceEventType.Verbose, 0,
                                                       "CheckSubscriberStatus: Got status \"{0}\" for machine {1}", status, kvp.Key);
                            }

                            SetConnectionProblem(kvp.Key, false);
                        }
                    }
                    catch (Exception e)
                    {
                        TraceSource.TraceEvent(TraceEventType.Warning, 0,
                                               "CheckSubscriberStatus: Exception checking status of client {0} was: {1}",
                                               kvp.Key, e.Message);

                        SetConnectionProblem(kvp.Key, true);
                    }
                }
            }
            catch (Exception e)
            {
                TraceSource.TraceEvent(TraceEventType.Error, 0,
                                       "CheckSubscriberStatus: Exception checking client status was: {0}", e);
            }
            finally
            {
                // The timer is one-shot and is re-armed here, in finally, so polls never overlap.
                // The next poll starts ten seconds after this one ends, even if this one threw.
                statusCheckTimer.Change(statusCheckRate, Timeout.InfiniteTimeSpan);
                ThreadManager.ClearDebugName();
            }
        }
        #region Persistence
        // Load and save the password
        [Serializable]
        private class AuthenticationConfiguration : FileSerializableObject<AuthenticationConfiguration>
        {
            /// <summary>
            /// Written into the file alongside the password; Load does not compare it.
            /// </summary>
            public const int CurrentVersion = 1;

            public AuthenticationConfiguration(string password)
            {
                Version       = CurrentVersion;
                SavedPassword = password;
            }

            public int Version { get; private set; }

            public string SavedPassword { get; private set; }
        }

        /// <summary>
        /// The configuration directory joined with the fixed file name.
        /// </summary>
        private static string FilePath()
        {
            return Path.Combine(SystemFilePaths.ConfigFileDir, ConfigurationFile);
        }

        /// <summary>
        /// Serialises the current password and version via BinaryFormatter. Failures are logged and
        /// rethrown only when the process is set to terminate on unhandled exceptions. Otherwise a
        /// failed save leaves the new password active in memory only.
        /// </summary>
        private void Save()
        {
            try
            {
                var savedConfig = new AuthenticationConfiguration(m_Password);
                FileSerializableObject<AuthenticationConfiguration>.SerializeViaBinaryFormatter(savedConfig, FilePath());
            }
            catch (Exception e)
            {
                TraceSource.TraceEvent(TraceEventType.Error, 0, "Failed to save password because: {0}", e);
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// A missing file, a null result or a null saved password leaves m_Password as it is, so
        /// the built-in default stays until a password has been saved. An empty saved password does
        /// replace it.
        /// </summary>
        private void Load()
        {
            try
            {
                AuthenticationConfiguration savedConfig = null;

                if (File.Exists(FilePath()))
                {
                    savedConfig = FileSerializableObject<AuthenticationConfiguration>.DeserializeViaBinaryFormatter(FilePath(), null);
                }

                if (savedConfig != null && savedConfig.SavedPassword != null)
                {
                    m_Password = savedConfig.SavedPassword;
                }
            }
            catch (Exception e)
            {
                TraceSource.TraceEvent(TraceEventType.Error, 0, "Failed to load password because: {0}", e);
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                {
                    throw;
                }
            }
        }
        #endregion Persistence

        /// <summary>
        /// Registers an authentication submenu under the shared Network console level. Each command
        /// below maps to one of the handler methods later in the class.
        /// </summary>
        private void SetupCommands()
        {
            var networkLevel = Singleton<Interp>.Instance.FindOrAddLevel("Network", "Network commands.");
            var menuLevel = new CmdLevel("AUthDatabase", "Authentication Database - See who we've authenticated for connection.");

            menuLevel.AddCmd(new Cmd(
                                 "Password",
                                 "Set or show the password.",
                                 SetPassword,
                                 new OptionalArgument("password", "A new password")));

            menuLevel.AddCmd(new Cmd(
                                 "Subscribers",
                                 "Show the subscriber information.",
                                 ShowAuthenticationData));

            menuLevel.AddCmd(new Cmd(
                                 "Channels",
                                 "Show the communication channels we have.",
                                 ShowSubscriberMap));

            menuLevel.AddCmd(new Cmd(
                                 "ALlow",
                                 "Show/set remote connections allowed",
                                 SetRemoteConnectionsAllowed,
                                 new OptionalArgument("allow", "Connections allowed t/f")));

            menuLevel.AddCmd(new Cmd(
                                 "ACcept",
                                 "[key] Accept the subscriber with the given key, or all keys if no key is given",
                                 AcceptSubscriberKey,
                                 new OptionalArgument("key", "A subscriber key")));

            menuLevel.AddCmd(new Cmd(
                                 "AUtomatic",
                                 "Show component types which can connect automatically to us",
                                 ShowAutomaticComponentTypes));

            networkLevel.AddCmd(menuLevel);
        }

        /// <summary>
        /// Holds the set lock while printing, so the list cannot change while it is shown.
        /// </summary>
        private void ShowAutomaticComponentTypes()
        {
            Console.WriteLine("Component types which can auto connect:");

            lock (autoConnectComponentTypeSet)
            {
                if (autoConnectComponentTypeSet.Count == 0)
                {
                    Console.WriteLine("  No component types can auto connect.");
                }
                else
                {
                    foreach (var componentType in autoConnectComponentTypeSet)
                    {
                        Console.WriteLine("  {0} can auto connect.", componentType);
                    }
                }
            }

            Console.WriteLine();
        }

        /// <summary>
        /// The key argument is the full dictionary key: the IP followed by the component type text.
        /// An unknown key is ignored silently, and without a key every current record is accepted.
        /// This only sets the flag; the client gets its key on its next key request.
        /// </summary>
        private void AcceptSubscriberKey(UserArgumentValues uav)
        {
            if (uav.ArgumentIsPresent("key"))
            {
                uav.GetValueForArgument("key", out string key);

                lock (authenticatingSubscriberInformationDictionary)
                {
                    if (authenticatingSubscriberInformationDictionary.TryGetValue(key, out AuthenticatingSubscriberInformation authInfo))
                    {
                        authInfo.ConnectionAccepted = true;
                        Console.WriteLine("Accepted subscriber with key \"{0}\"", key);
                    }
                }
            }
            else
            {
                lock (authenticatingSubscriberInformationDictionary)
                {
                    foreach (KeyValuePair<string, AuthenticatingSubscriberInformation> kvp in authenticatingSubscriberInformationDictionary)
                    {
                        kvp.Value.ConnectionAccepted = true;
                        Console.WriteLine("Accepted subscriber with key \"{0}\"", kvp.Key);
                    }
                }
            }
        }

        /// <summary>
        /// Shows the flag, first changing it if an allow value was given.
        /// </summary>
        private void SetRemoteConnectionsAllowed(UserArgumentValues uav)
        {
            if (uav.ArgumentIsPresent("allow"))
            {
                uav.GetBoolValueForArgument("allow", out bool newVal);
                m_RemoteConnectionsAllowed = newVal;
            }
            Console.WriteLine("Remote connections allowed {0}", m_RemoteConnectionsAllowed);
        }

        private void ShowSubscriberMap()
        {
            Console.WriteLine("Channels:");
            m_OperationContextManager.Show("  ");
        }

        /// <summary>
        /// Prints each record through its own Show method while holding the lock.
        /// </summary>
        private void ShowAuthenticationData()
        {
            Console.WriteLine("Subscribers:");
            Console.WriteLine();

            lock (authenticatingSubscriberInformationDictionary)
            {
                foreach (KeyValuePair<string, AuthenticatingSubscriberInformation> kvp in authenticatingSubscriberInformationDictionary)
                {
                    Console.WriteLine("  Key [{0}]", kvp.Key);
                    kvp.Value.Show("    ");
                    Console.WriteLine();
                }
            }
        }

        /// <summary>
        /// Assigns through the Password property so a new value is also saved. With no argument it
        /// only prints the current value.
        /// </summary>
        private void SetPassword(UserArgumentValues uav)
        {
            if (uav.ArgumentIsPresent("password") && uav.GetValueForArgument("password", out string pw))
            {
                Password = pw;
            }

            Console.WriteLine("Current password is \"{0}\"", m_Password);
        }

        /// <summary>
        /// Handler exceptions are logged. When the process is set to terminate on unhandled
        /// exceptions they are rethrown, which faults the pool task rather than reaching the code
        /// that raised the event.
        /// </summary>
        private void SafeRaiseAuthenticationDatabaseUpdated()
        {
            try
            {
                ThreadManager.AddAndSetDebugName("RaiseAuthenticationDatabaseUpdated");
                AuthenticationDatabaseUpdated?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception e)
            {
                TraceSource.TraceEvent(TraceEventType.Error, 0,
                                       "RaiseAuthenticationDatabaseUpdated: Got exception {0}", e);
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                {
                    throw;
                }
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        // configuration
        private const        string         DefaultPassword   = "Oxford";         // default password
        /// <summary>
        /// The file name joined to the configuration directory in FilePath.
        /// </summary>
        private const        string         ConfigurationFile = "AuthenticationConfiguration.cfg";

        private readonly     Dictionary<string, AuthenticatingSubscriberInformation> authenticatingSubscriberInformationDictionary = new Dictionary<string, AuthenticatingSubscriberInformation >();      // when client calls Subscribe we put the information in here so that the user can accept it etc.
        private readonly     HashSet<NetworkComponentType>          autoConnectComponentTypeSet          = new HashSet<NetworkComponentType>();             // list of component types that can auto connect
        /// <summary>
        /// Starts at the built-in default and is replaced by Load when a saved password exists.
        /// </summary>
        private              string         m_Password             = "Oxford";        // default password

        private readonly     OperationContextManager<string, IAuthenticationServiceCallback> m_OperationContextManager = new OperationContextManager<string, IAuthenticationServiceCallback>();     // client call back channels
        /// <summary>
        /// A one-shot timer that SyncCallback re-arms after each poll.
        /// </summary>
        private readonly     System.Threading.Timer statusCheckTimer;                             // Timer thread we use to call the client on their call back channel so we can monitor them.
        private readonly     TimeSpan       statusCheckRate     = TimeSpan.FromSeconds(10);      // timer interval for the background thread to check status of clients.
        private              bool           m_RemoteConnectionsAllowed = true;            // We allow remote connections by default

        // singleton
        private static readonly Lazy<AuthenticationDatabase>   ms_Me   = new Lazy<AuthenticationDatabase>();
        /// <summary>
        /// Warnings and errors are traced by default. The verbose status lines in SyncCallback are
        /// only built when the switch allows them.
        /// </summary>
        private static readonly SeverityTraceSource TraceSource  = new SeverityTraceSource("AuthenticationDatabase", SourceLevels.Warning);
    }
}
