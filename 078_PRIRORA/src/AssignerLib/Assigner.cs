/// \ingroup Assigner
/// \file Assigner.Assigner
/// \brief This is the Assigner class which captures functions and controls and then
/// allows you to assign the function to the control
/// 

using System;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Diagnostics;
using System.Runtime;

using PRIRORA.Assigner;
using PRIRORA.AssignerService;
using PRIRORA.CmdInterp;
using static PRIRORA.CmdInterp.ResultOutput;
using PRIRORA.Severity;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

#region Assigner namespace
/// \ingroup assigner
/// <summary>
/// Contains all the classes and information relevant to the assignment of values
/// to controls managed by the PRIRORA Assigner.
/// </summary>
namespace PRIRORA.AssignerLib
{
    #region Assigner class
    /// \ingroup Assigner
    /// <summary>
    /// Central class for the assigner.  This class guards the dictionaries containing the
    /// controls, and functions that have been registered with the assigner.  When an assignment
    /// is to be made (i.e. setting the functions value to the control) this takes place
    /// through the AssignByName and AssignById functions within this class.
    /// Note this class is a singleton that is why the constructor is protected; the
    /// instance made first is available through TheAssigner.
    /// </summary>
    public class Assigner : IAssignerLibSpecific
    {
        #region owner::singleton
        /// \ingroup assigner
        /// <summary>The instance of the singleton as a class variable</summary>
        private static Assigner theAssigner = null;
        /// \ingroup assigner
        /// <summary>
        /// Access to the singleton.  This is the single instance that handles all the assignments.
        /// The controls from the different main windows tell the assigner the function they track
        /// so that all the windows can share the functions, without the necessity for a global
        /// variables storing the function instances.
        /// </summary>
        /// <value>A single Assigner instance type Assigner</value>
        static public Assigner TheAssigner { get { return theAssigner; } }
        #endregion

        #region assigner class: private data members
        /// <summary>
        /// One trace source shared by every instance and every worker thread in this class; all
        /// failures below are reported through it rather than thrown, except where a method throws
        /// on purpose or rethrows because ProcessUtil.UnhandledExceptionsTerminateProcess is set.
        /// </summary>
        private static readonly SeverityTraceSource assignerTrace = new SeverityTraceSource("Assigner");

        /// <summary>
        /// Key in the process ini file under which the control count is read at construction and
        /// written back by StoreCollectionSizes; it must match the key GetInitialDictionarySizes
        /// reads.
        /// </summary>
        private const string ControlDictionarySizeKey = "AssignerControlDictionarySize";
        /// <summary>
        /// Same role as the control key, but for the count of registered functions, which sizes
        /// allFunctions at construction.
        /// </summary>
        private const string FunctionDictionarySizeKey = "AssignerFunctionDictionarySize";
        /// <summary>
        /// Minimum gap in milliseconds between two resynchronise requests from
        /// ComplainAboutStaleInput, so a burst of stale inputs leads to at most one request every
        /// two seconds.
        /// </summary>
        private const int ResynchroniseIntervalMs = 2000;
        /// <summary>
        /// Used both as the period of the size-storing timer and as the grace time after input
        /// timeouts are enabled before stale input is discarded in HandleBatchInput.
        /// </summary>
        private const int OneMinuteMs = 60000;
        /// <summary>
        /// Sleep between checks of the thread that leaves sustained low latency GC mode, so the
        /// mode is dropped between 5 and about 10 seconds after the last
        /// EnterLowLatencyModeIfRequired call.
        /// </summary>
        private const int LowLatencyCheckPeriodMs = 5000;

        /// <summary>
        /// Location given to the constructor; FindFunction and AssignByIdInternal compare requested
        /// locations with it to decide between a local lookup and a call to a remote server.
        /// </summary>
        private readonly ServerLocation ownLocation;
        /// <summary>
        /// Created once in the constructor and returned by FindFunction when a non-receiver lookup
        /// asks for an id with the same hash.
        /// </summary>
        private readonly AssignableFunction noFunction;
        /// <summary>
        /// Age in milliseconds beyond which a proxy input element is treated as stale; set to 1000
        /// in the constructor and never changed afterwards.
        /// </summary>
        private readonly uint staleInputDelayMs;
        private AssignerService.AssignerService service;
        /// <summary>
        /// Mode chosen by the caller or the LAtency command; SetAssignerLatencyMode,
        /// EnterLowLatencyModeIfRequired and the switch-off thread read it to decide which GC
        /// latency mode to use.
        /// </summary>
        private AssignerLatencyMode assignerLatencyMode;
        /// <summary>
        /// Set while the garbage test reports high memory use; SetGcLatencyMode refuses any change
        /// to the GC latency mode while it is true.
        /// </summary>
        private bool highMemoryUse;

        /// <summary>
        /// Sum, in Stopwatch timestamp ticks, of the time spent in AssignByIdInternal; added with
        /// Interlocked because assignments may run on several threads at once.
        /// </summary>
        private long totalTimestampTicks;
        /// <summary>
        /// Counts every call to AssignByIdInternal, including those that fail or return early;
        /// ShowStats divides the total time by it to print an average.
        /// </summary>
        private int assignByNameCalls;
        /// <summary>
        /// Function count last written to the ini file; StoreCollectionSizes only writes again when
        /// the current count rises above it or above the stored control count.
        /// </summary>
        private int lastFunctionCount;
        private int lastControlCount;
        /// <summary>
        /// Kept in a field so the timer stays referenced for the life of the assigner after
        /// StartStoreSizesTimer creates it.
        /// </summary>
        private System.Threading.Timer storeSizesTimer;

        /// <summary>
        /// Command level created in RegisterDiagnosticCommands and passed to every remote server
        /// wrapper, so the constructor must register the commands before any client is installed.
        /// </summary>
        private CmdLevel clientDiagCmds;
        /// <summary>
        /// Command level passed to every subscriber wrapper created in AddSubscriberInstance, set
        /// up by RegisterDiagnosticCommands during construction.
        /// </summary>
        private CmdLevel subsDiagCmds;

        /// <summary>
        /// Size and arrival time of the most recent client batch, kept only for the SINFO command.
        /// </summary>
        private int lastBatchCount;
        private DateTime lastBatchTime;
        /// <summary>
        /// Proxy control whose Send call is running right now, or null between calls; together with
        /// currentExecutionStartTimestamp it lets SINFO show how long the current call has taken.
        /// </summary>
        private GroupSite currentProxyControl;
        /// <summary>
        /// Proxy control of the last finished Send, with its duration in Stopwatch ticks in
        /// lastExecutionTimeTicks.
        /// </summary>
        private GroupSite lastProxyControl;
        private long currentExecutionStartTimestamp;
        private long lastExecutionTimeTicks;

        /// <summary>
        /// Environment.TickCount when input timeouts were last enabled; it starts at zero, so until
        /// EnableInputTimoutAfterDelay runs, the one minute grace in HandleBatchInput is measured
        /// from system start.
        /// </summary>
        private int inputEnabledTickCount;
        /// <summary>
        /// When false, HandleBatchInput queues every proxy input element however old it is.
        /// </summary>
        private bool inputTimeoutsEnabled = true;
        /// <summary>
        /// Environment.TickCount of the last resynchronise request, used by ComplainAboutStaleInput
        /// to space requests at least ResynchroniseIntervalMs apart.
        /// </summary>
        private long lastResynchroniseRequestTickCount;
        /// <summary>
        /// Environment.TickCount when low latency mode was last entered or refreshed; the
        /// switch-off thread compares the current tick count against it plus 5000 ms.
        /// </summary>
        private long lowLatencyStartTickCount;
        #endregion

        #region assigner class: locals --------------------
        /// <summary>
        /// Guards allControls: lookups take the read lock, AddControl and RemoveControl take the
        /// write lock.
        /// </summary>
        private readonly ReaderWriterLockSlim controlsLock = new ReaderWriterLockSlim();
        /// <summary>
        /// Guards allFunctions; unlike the controls lock it allows recursion, so a thread that
        /// already holds it may enter it again instead of getting a LockRecursionException.
        /// </summary>
        private readonly ReaderWriterLockSlim functionsLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
        /// <summary>
        /// Subscribers keyed by client instance id; every access locks the dictionary itself, and
        /// each entry is also locked while one of its own methods is called.
        /// </summary>
        private readonly Dictionary<int, VectorAttribute> subscribers = new Dictionary<int, VectorAttribute>();
        /// <summary>
        /// One wrapper per remote server location; every lookup and change locks the dictionary,
        /// and InstallClientForRemoteService keeps the first registration for a location.
        /// </summary>
        private readonly Dictionary<ServerLocation, SelectionAttribute> remoteServers = new Dictionary<ServerLocation, SelectionAttribute>();
        /// <summary>
        /// Signalled by MakeAssigmentForClient to wake the client assignment thread; as an
        /// AutoResetEvent, several signals before the thread waits collapse into one, which is
        /// enough because the thread takes every pending assignment at once.
        /// </summary>
        private readonly AutoResetEvent makeAssignmentEvent = new AutoResetEvent(false);
        /// <summary>
        /// Set by ProxyPrepareDisplayAction after it makes a client assignment, so the client
        /// assignment thread can wait up to a second for each one before queuing the next.
        /// </summary>
        private readonly AutoResetEvent assignmentDoneEvent = new AutoResetEvent(false);
        /// <summary>
        /// Guards pendingAssignments, including swapping it for null when the assignment thread
        /// takes the batch.
        /// </summary>
        private readonly object pendingAssignmentsLock = new object();
        private readonly object createProxyControlLock = new object();
        /// <summary>
        /// Null when nothing is pending; keyed by control hash, so a newer request for the same
        /// control replaces an older one that has not yet been made.
        /// </summary>
        private Dictionary<ulong, ClientAssignment> pendingAssignments;

        /// <summary>
        /// Client proxy inputs, handled by ProxyInputQueueAction at normal priority.
        /// </summary>
        private PcDataQueue<ClientBatchElement> proxyInputQueue;
        /// <summary>
        /// Server displays, prepares and expired handles, plus the client assignments queued by the
        /// assignment thread, so these are handled by ProxyPrepareDisplayAction in the order they
        /// were queued.
        /// </summary>
        private PcDataQueue<ServerBatchElement> proxyPrepareDisplayQueue;
        /// <summary>
        /// Expired function handles passed on by ProxyPrepareDisplayAction, handled at lowest
        /// priority.
        /// </summary>
        private PcDataQueue<ServerBatchElement> proxyFunctionExpireQueue;
        /// <summary>
        /// Client requests for proxy controls, handled by CreateProxyControlAction at below normal
        /// priority.
        /// </summary>
        private PcDataQueue<ClientBatchElement> createProxyControlQueue;
        /// <summary>
        /// Client requests to expire proxy controls, handled by ExpireProxyControlAction at lowest
        /// priority.
        /// </summary>
        private PcDataQueue<ClientBatchElement> expireProxyControlQueue;
        #endregion

        #region Events
        /// <summary>
        /// If a client wants assigner status messages then they subscribe to this event
        /// </summary>
        public event EventHandler<MsgEventArgs> AssignerStatusEvent;
        #endregion

        #region assigner class: variables for assigner usage
        /// <summary>
        /// Locally implemented controls keyed by ControlId.HashU64, so two ids with the same hash
        /// count as the same control.
        /// </summary>
        private readonly Dictionary<ulong, AssignerControl> allControls;
        /// <summary>
        /// Locally implemented functions keyed by FunctionId.HashU64; AddFunction rejects a second
        /// function with the same hash.
        /// </summary>
        private readonly Dictionary<ulong, AssignerFunction> allFunctions;
        /// <summary>
        /// Names banned by DepricateFunctionName; AddFunction checks it under a lock on the set
        /// itself before touching allFunctions.
        /// </summary>
        private readonly HashSet<string> deprecatedNames;
        #endregion

        #region assigner class: constructors
        /// <summary>
        /// Initialsing constructor for the assigner.
        /// </summary>
        /// <param name="location">Location of the Assigner</param>
        /// <param name="latencyMode">Automatic GC latency mode.  Defaults to Assigner.AssignerLatencyMode.Normal</param>
        /// <remarks>Protected constructor so that instaniation will simply give you a singleton.</remarks>
		protected Assigner(ServerLocation location, AssignerLatencyMode latencyMode = AssignerLatencyMode.Normal)
		{
            assignerTrace.TraceEvent(TraceEventType.Verbose, 0, "Creating instance of Assigner...");
            // Enforces the singleton rule: a second construction fails the assert because
            // theAssigner is already set.
            PriroraAssert.Assert(theAssigner == null);

            ownLocation = location;
            assignerLatencyMode = latencyMode;

            // The memory events switch GC latency handling off during high memory use and restore
            // the stored mode when it returns to normal.
            PRIRORA.Diagnostics.GarbageTest.HighMemoryUse += OnHighMemoryUse;
            PRIRORA.Diagnostics.GarbageTest.ReturnedToNormalMemoryUse += OnReturnedToNormalMemoryUse;

            staleInputDelayMs = 1000;
            // Must run before any remote client or subscriber is installed, because it creates the
            // command levels those wrappers receive.
            RegisterDiagnosticCommands();

            int controlsSize, functionsSize;
            // Starting capacities come from the counts stored by StoreCollectionSizes in earlier
            // runs, falling back to 100 each.
            GetInitialDictionarySizes(out controlsSize, out functionsSize);
            allControls = new Dictionary<ulong, AssignerControl>(controlsSize);
            allFunctions = new Dictionary<ulong, AssignerFunction>(functionsSize);
            deprecatedNames = new HashSet<string>();

            // Set before noFunction and the constant LED functions are constructed, so any code
            // they run that reads TheAssigner already sees this instance.
            theAssigner = this;

            noFunction = new PaneFactory();

            // Constant functions for LEDs which are always off or always on.
            new ReadonlyLedAssignerFunction("LedOff", AssignerRegularity.Constant, 0, 0, LedStatus.LedOff);
            // Neither LED function is kept in a field here; only the constructor call is made.
            new ReadonlyLedAssignerFunction("LedOn", AssignerRegularity.Constant, 0, 0, LedStatus.LedOn);

            // The five worker queues are only created for a known location; the batch handlers and
            // the client assignment thread enqueue on them.
            if (location != ServerLocation.UnknownServerLocation)
            {
                // Each Create method builds one PcDataQueue with its handler and thread priority,
                // listed together under the queue methods below.
                CreateProxyInputQueue();
                CreateProxyPrepareDisplayQueue();
                CreateProxyFunctionExpireQueue();
                CreateCreateProxyControlQueue();
                CreateExpireProxyControlQueue();
            }

            // The low latency thread, the client assignment thread and the size timer are only
            // started when initialisation ends, not during construction.
            LifetimeManagement.OnEndInit += new EventHandler(StartSwitchOffLowLatencyThread);
            LifetimeManagement.OnEndInit += new EventHandler(StartMakeAssignmentForClientThread);
            LifetimeManagement.OnEndInit += new EventHandler(StartStoreSizesTimer);
		}

        /// <summary>
        /// Read the initial dictionary sizes stored in the process ini file.
        /// </summary>
        private void GetInitialDictionarySizes(out int controlsSize, out int functionsSize)
        {
            // Defaults are set before the ini lookups, so they stand when no ini file is
            // available.
            controlsSize = 100;
            functionsSize = 100;
            IniFile iniFile = IniFileManager.GetProcessIniFile();
            if (iniFile != null)
            {
                // Both sizes are read with TryGet; the values found replace the defaults and feed
                // the Dictionary capacities.
                iniFile.TryGet(ControlDictionarySizeKey, out controlsSize);
                iniFile.TryGet(FunctionDictionarySizeKey, out functionsSize);
            }
            else
            {
                // Only a warning: the dictionaries are still created with the default capacity of
                // 100.
                assignerTrace.TraceEvent(TraceEventType.Warning, 0, "Could not get .ini file");
            }
        }
        #endregion        

        #region assigner class: properties
        /// <summary>
        /// The service hosted by this assigner.
        /// </summary>
        public AssignerService.AssignerService Service
        {
            // Can be null until set; AddFunction checks for null before announcing a new function.
            get { return service; }
            set { service = value; }
        }

        /// <summary>
        /// Location of this assigner.
        /// </summary>
        public ServerLocation Location
        {
            get { return ownLocation; }
        }

        /// <summary>
        /// The function which represents no function.
        /// </summary>
        public AssignableFunction NoFunction
        {
            get { return noFunction; }
        }
        #endregion

        #region assigner class: remote servers and subscribers
        /// <summary>
        /// Register the client used to reach a remote service.
        /// </summary>
        protected void InstallClientForRemoteService(AssignerClient clientForRemoteService)
        {
            // The wrapper is built before the lock is taken, so it is made even when the location
            // turns out to be registered already.
            SelectionAttribute remoteServer = new SelectionAttribute(clientForRemoteService, assignerTrace, clientDiagCmds);
            lock (remoteServers)
            {
                // A duplicate location is logged, not thrown, and the first client registered for
                // it stays in use.
                if (!remoteServers.ContainsKey(clientForRemoteService.ServerLocationFromClient))
                {
                    remoteServers.Add(clientForRemoteService.ServerLocationFromClient, remoteServer);
                }
                else
                {
                    assignerTrace.TraceEvent(TraceEventType.Error, 0, "Assigner: Attempt to register client for remote service for location {0} but it is already registered",
                                             clientForRemoteService.ServerLocationFromClient);
                }
            }
        }

        /// <summary>
        /// Returns null when no client is registered for the location; every remote operation below
        /// checks for that and logs instead of failing.
        /// </summary>
        private SelectionAttribute FindClientFromLocation(ServerLocation serverLocation)
        {
            SelectionAttribute remoteServer;
            lock (remoteServers)
            {
                remoteServers.TryGetValue(serverLocation, out remoteServer);
            }
            return remoteServer;
        }

        internal void RaiseStatusEvent(MsgEventArgs eventArgs)
        {
            // The null-conditional call takes the handler list once, so an unsubscribe between the
            // check and the call cannot cause a NullReferenceException.
            AssignerStatusEvent?.Invoke(this, eventArgs);
        }

        /// <summary>
        /// Returns null for an unknown instance id; callers log and skip the request.
        /// </summary>
        private VectorAttribute FindSubscriber(int instance)
        {
            VectorAttribute subscriber;
            lock (subscribers)
            {
                subscribers.TryGetValue(instance, out subscriber);
            }
            return subscriber;
        }
        #endregion

        #region assigner class: add/remove controls
        //
        // Register and unregister localy implemented controls.  Called by AssignableControl constructor and destructor.
        //

        /// <summary>
        /// Add an locally implemented control to the assigner so it can be assigned a function.  
        /// </summary>
        /// <param name="control">The control to add to the list.</param>
		internal void AddControl(AssignerControl control)
		{
            bool contains;
            // The hash is the dictionary key, so the control's id must not change while it is
            // registered or RemoveControl will not find it.
            ulong hash = control.Id.HashU64;
            controlsLock.EnterWriteLock();
            try
            {
                // Checked and added under one write lock, so two threads adding the same id cannot
                // both succeed.
                contains = allControls.ContainsKey(hash);

                if (contains == false)
                {
                    allControls.Add(hash, control);
                }
                else
                {
                    AssignerControl alreadyRegistered = allControls[hash];
                    // Both the registered and the new control are traced along with the stack, to
                    // show which caller produced the duplicate.
                    assignerTrace.TraceEvent(TraceEventType.Error, 0, "allControls already contains key {0}", hash);
                    assignerTrace.TraceEvent(TraceEventType.Error, 0, "registered control is {0}", alreadyRegistered);
                    assignerTrace.TraceEvent(TraceEventType.Error, 0, "new control is {0}", control);
                    assignerTrace.TraceEvent(TraceEventType.Error, 0, "StackTrace:\n{0}", Environment.StackTrace);
                }
            }
            finally
            {
                controlsLock.ExitWriteLock();
            }

            // Thrown only after the write lock has been released in the finally block.
            if (contains)
            {
                throw new InvalidOperationException("Attempt to add a duplicate control to the assigner! " + control);
            }
		}
        
        /// <summary>
        /// Remove a registered control from the list.
        /// </summary>
        /// <param name="control">The control to remove from the list.</param>
        /// <returns>void</returns>
        /// <see cref="AssignableControl"/>
        /// \ingroup Assigner
		internal void RemoveControl(AssignerControl control)
		{
            bool contains;
            ulong hash = control.Id.HashU64;
            controlsLock.EnterWriteLock();
            try
            {
                // A missing control is detected under the lock but reported after it, so the lock
                // is always released before the exception leaves.
                contains = allControls.ContainsKey(hash);
                if (contains)
                {
                    allControls.Remove(hash);
                }
            }
            finally
            {
                controlsLock.ExitWriteLock();
            }

            if (!contains)
            {
                throw new InvalidOperationException("Attempt to remove a non-registered control from the assigner! " + control);
            }
		}              
        #endregion

        #region assigner class: add/remove function entries
        //
        // Register and unregister locally implemented functions
        //

        /// <summary>
        /// Add an LOCALLY implemented function to the assigner placing it in the all functions list.
        /// </summary>
        /// <param name="function">The fuinction to register by adding the the collection.</param>
        /// <returns>void</returns>
        /// <exception cref="InvalidOperationException">If the name is deprecated or some other function with the same
        /// function id (name, regularity, regular and index) has already been registered.</exception>
        /// \ingroup Assigner
        internal void AddFunction(AssignerFunction function)
		{
            bool added;
            // Worked order: the deprecated-name check comes first under its own lock, then the
            // duplicate check under the functions write lock, so a deprecated name throws even if
            // the hash is free.
            var hash = function.Id.HashU64;

            lock(deprecatedNames)
            {
                // The match is on the name alone, so any regularity or index with a deprecated
                // name is rejected.
                if(deprecatedNames.Contains(function.Id.Name))
                {
                    assignerTrace.TraceEvent(TraceEventType.Error, 0, "Cannot add a function called \"{0}\" to the Assigner as the name has been used before.", function.Id.Name);
                    assignerTrace.TraceEvent(TraceEventType.Error, 0, "StackTrace:\n{0}", Environment.StackTrace);
                    throw new InvalidOperationException("Attempt to add a function with a deprecated name to the assigner! " + function);
                }
            }

            functionsLock.EnterWriteLock();
            try
            {
                added = allFunctions.ContainsKey(hash);
                if (!added)
                {
                    allFunctions.Add(hash, function);

                    // Remote clients are told about the new function while the write lock is still
                    // held; without a Service nobody is told.
                    if(Service != null)
                    {
                        // A new FunctionId is built from the function's id and handed to the
                        // service.
                        Service.AllBatchReturnNewFunctionAdded(new FunctionId(function.Id));
                    }
                }
                else
                {
                    AssignerFunction existingFunc = allFunctions[hash];
                    assignerTrace.TraceEvent(TraceEventType.Error, 0, "allfunctions already contains key {0}", hash);
                    assignerTrace.TraceEvent(TraceEventType.Error, 0, "registered function is {0}", existingFunc);
                    assignerTrace.TraceEvent(TraceEventType.Error, 0, "new function is {0}", function);
                    assignerTrace.TraceEvent(TraceEventType.Error, 0, "StackTrace:\n{0}", Environment.StackTrace);
                }
            }
            finally
            {
                functionsLock.ExitWriteLock();
            }

            // The flag is true when the hash was already present; the exception is raised after
            // the lock is released.
            if (added)
            {
                throw new InvalidOperationException("Attempt to add a duplicate function to the assigner! " + function);
            }
        }
        /// <summary>
        /// Remove an LOCALLY implemented function from the assigner list
        /// </summary>
        /// <param name="function">the function to be removed from the list</param>
        /// <returns>void</returns>
        /// <exception cref="InvalidOperationException">thrown if the function was not registered.</exception>
        /// \ingroup Assigner
        internal void RemoveFunction(AssignerFunction function)
		{
            bool removed = false;
            ulong hash = function.Id.HashU64;
            functionsLock.EnterWriteLock();
            try
            {
                // Removal uses only the hash, so any registered function with the same hash is
                // removed.
                removed = allFunctions.ContainsKey(hash);
                if (removed)
                {
                    allFunctions.Remove(hash);
                }
            }
            finally
            {
                functionsLock.ExitWriteLock();
            }

            if (!removed)
            {
                throw new InvalidOperationException("Attempt to remove a non-registered function from the assigner! " + function);
            }
		}
        #endregion

        #region assigner class: add name to deprecated list to prevent any attempt to reuse it
        /// <summary>
        /// Deprecated functions add to the deprecated functions object so that any attempt to reuse that name will be rejected.
        /// </summary>
        /// <param name="name">Deprecated name to ban for all time from this singleton.</param>
        public void DepricateFunctionName(string name)
        {
            // Adding a name that is already banned has no effect; the ban only stops later
            // AddFunction calls and leaves a function already registered under that name in place.
            lock (deprecatedNames)
            {
                deprecatedNames.Add(name);
            }
        }
        #endregion

        #region assigner class: find function
        /// <summary>
        /// Tries to locate a function, either locally, or at a remote site.
        /// </summary>
        /// <param name="functionId">Which function we are looking for.</param>
        /// <param name="functionLocation">Where the user thinks the function is located.</param>
        /// <returns>The function if it can be found, either locally, or from the remote site.  NULL if the function cannot be found.</returns>
        internal AssignableFunction FindFunction(FunctionId functionId, AssignerFunctionLocation functionLocation)
		{
			// Stays null on every failure path, so callers see null both for an unknown function
			// and for an unreachable server.
			AssignableFunction assignableFunction = null;

            // Receiver lookups are checked first, so a receiver request for the no-function id is
            // looked up in allFunctions and not answered with NoFunction.
            if (functionLocation == AssignerFunctionLocation.Reciever)
			{
                assignableFunction = FindFunctionLocally(functionId);
            }
            else if (functionId.HashU64 == NoFunction.Id.HashU64)
            {
                // Any non-receiver request whose hash matches NoFunction returns it at once,
                // without translating the location or contacting a server.
                return NoFunction;
            }
			else
			{
				// Try to find the function on a remote server
				ServerLocation serverLocation;
				// A function location that has no server location is logged and yields null.
				if (!ServerLocationHelper.ToServerLocation(functionLocation, out serverLocation))
				{
					assignerTrace.TraceEvent(TraceEventType.Error, 0, "FindFunction: cannot translate function location {0} to a server location.", functionLocation);
				}
				else if (serverLocation == ownLocation)
                {
                    // A location that maps to this assigner's own location is served from
                    // allFunctions without a remote call.
                    assignableFunction = FindFunctionLocally(functionId);
                }
                else
                {
                    SelectionAttribute remoteServer = FindClientFromLocation(serverLocation);
                    if (remoteServer != null)
                    {
                        // Otherwise the lookup is handed to the wrapper registered for that
                        // location through its SelectMenu method.
                        assignableFunction = remoteServer.SelectMenu(functionId);
                    }
                    else
                    {
                        assignerTrace.TraceEvent(TraceEventType.Error, 0, "FindFunction: no connection to server at location {0} when finding function [{1} {2}]",
                                                 serverLocation, functionId, functionLocation);
                    }
                }
            }
			return assignableFunction;
		}
        #endregion

        /// <summary>
        /// Make a remote assignment on a remote server.
        /// </summary>
        private void MakeRemoteAssignment(ServerLocation serverLocation, ControlId controlId, FunctionId functionId, AssignerFunctionLocation functionLocation)
        {
            assignerTrace.TraceEvent(TraceEventType.Information, 0, "Ask server {0} for remote assignment:", serverLocation);
            assignerTrace.TraceEvent(TraceEventType.Information, 0, "    Control  [{0}]", controlId);
            assignerTrace.TraceEvent(TraceEventType.Information, 0, "    Function [{0} {1}]", functionId, functionLocation);

            // If no client is registered for the location, the request is only logged and nothing
            // is assigned.
            SelectionAttribute remoteServer = FindClientFromLocation(serverLocation);
            if (remoteServer != null)
            {
                // The control id, function id and function location are passed on unchanged to the
                // wrapper's FindSymbol method.
                remoteServer.FindSymbol(controlId, functionId, functionLocation);
            }
            else
            {
                assignerTrace.TraceEvent(TraceEventType.Error, 0, "MakeRemoteAssignment: Failed to find server at location {0} assigning [{1} {2}] -> [{3}]",
                                         serverLocation, functionId, functionLocation, controlId);
            }
        }

        #region AssignToControl
        /// <summary>
        /// Assigns the function to the control.
        /// </summary>        
        /// \ingroup Assigner
		public void Assign(AssignableControl control, AssignableFunction function)
		{
			// Every assignment path ends here: the control is handed the function through
			// ToggleEmulator.
			control.ToggleEmulator(function);
		}
		#endregion

        #region AssigneByName
        /// <summary>
        /// AssignByName "control id" variant.
        /// </summary>
		public void AssignByName(ControlId controlId, AssignerControlLocation controlLocation,
			string functionName, AssignerRegularity functionRegularity,
			int functionRegular, int functionIndex, AssignerFunctionLocation functionLocation)
		{
			// Builds a FunctionId from its four parts and leaves the rest of the work to
			// AssignById.
			AssignById(controlId, controlLocation, new FunctionId(functionName, functionRegularity, functionRegular, functionIndex), functionLocation);
		}

        /// <summary>
        /// AssignByName "control instance" variant.
        /// </summary>
        /// \ingroup Assigner
		public void AssignByName(AssignableControl control,
			string functionName, AssignerRegularity functionRegularity,
			int functionRegular, int functionIndex, AssignerFunctionLocation functionLocation)
		{
			// The control instance is passed on, so AssignByIdInternal will not look it up by id.
			AssignById(control, new FunctionId(functionName, functionRegularity, functionRegular, functionIndex), functionLocation);
		}

        /// <summary>
        /// AssignByName "function id" variant. 
        /// </summary>
		public void AssignByName(string controlName, AssignerRegularity controlRegularity,
			int controlRegular, int controlIndex, AssignerControlLocation controlLocation,
			FunctionId functionId, AssignerFunctionLocation functionLocation)
		{
			// Builds a ControlId from its four parts; the function id is passed on as given.
			AssignById(new ControlId(controlName, controlRegularity, controlRegular, controlIndex), controlLocation, functionId, functionLocation);
		}

        /// <summary>
        /// AssignByName "function instance" variant.
        /// </summary>
		public void AssignByName(string controlName, AssignerRegularity controlRegularity,
			int controlRegular, int controlIndex, AssignerControlLocation controlLocation,
			AssignableFunction function)
		{
            // The function instance is passed on, so AssignByIdInternal will not look it up.
            AssignById(new ControlId(controlName, controlRegularity, controlRegular, controlIndex), controlLocation, function);
		}

        /// <summary>
        /// AssignByName "full" variant using index 0 for the control and the function.
        /// </summary>
		public void AssignByName(string controlName, AssignerRegularity controlRegularity,
			int controlRegular, AssignerControlLocation controlLocation,
			string functionName, AssignerRegularity functionRegularity, int functionRegular,
			AssignerFunctionLocation functionLocation)
		{
			// Delegates to the full variant with index 0 for both the control and the function.
			AssignByName(controlName, controlRegularity, controlRegular, 0, controlLocation, functionName, functionRegularity,
				functionRegular, 0, functionLocation);
		}

        /// <summary>
        /// AssignByName "full" variant.
        /// </summary>
		public void AssignByName(string controlName, AssignerRegularity controlRegularity,
			int controlRegular, int controlIndex, AssignerControlLocation controlLocation,
			string functionName, AssignerRegularity functionRegularity, int functionRegular,
			int functionIndex, AssignerFunctionLocation functionLocation)
		{
			// Both ids are built here; location handling, lookups and timing all happen in
			// AssignByIdInternal.
			AssignById(
				new ControlId(controlName, controlRegularity, controlRegular, controlIndex),
				controlLocation,
				new FunctionId(functionName, functionRegularity, functionRegular, functionIndex),
				functionLocation);
        }
        #endregion

        #region AssignById
        /// <summary>
        /// AssignById "full" variant.
        /// </summary>
		public void AssignById(ControlId controlId, AssignerControlLocation controlLocation,
			FunctionId functionId, AssignerFunctionLocation functionLocation)
		{
            // No instances are passed, so both the control and the function are looked up by id.
            AssignByIdInternal(controlId, controlLocation, functionId, functionLocation);
		}

        /// <summary>
        /// AssignById "control instance" variant.
        /// </summary>
		public void AssignById(AssignableControl control, FunctionId functionId, AssignerFunctionLocation functionLocation)
        {

            // A control instance is always local, so the location is fixed to Reciever and no
            // remote path is taken.
            AssignByIdInternal(control.Id, AssignerControlLocation.Reciever, functionId, functionLocation, control, null);
        }

        /// <summary>
        /// AssignById "function instance" variant. 
        /// </summary>
		public void AssignById(ControlId controlId, AssignerControlLocation controlLocation, AssignableFunction function)
        {
            // The function location is fixed to Reciever; the control may still be on another
            // server, in which case the remote request carries this assigner's own location.
            AssignByIdInternal(controlId, controlLocation, function.Id, AssignerFunctionLocation.Reciever, null, function);
        }

        /// <summary>
        /// This is the REAL assignment method when talking about explicit arguments!
        /// All the above methods lead to this one.
        /// </summary>
        /// \ingroup Assigner
        private void AssignByIdInternal(
            ControlId controlId, AssignerControlLocation controlLocation,
            FunctionId functionId, AssignerFunctionLocation functionLocation,
            AssignableControl control = null, AssignableFunction function = null)
        {
            // Stopwatch ticks are taken at the start and the difference is added in finally, so
            // early returns and failures are counted and timed as well.
            long ts = Stopwatch.GetTimestamp();
            try
            {
                // An unknown function location is logged and the assignment is dropped before any
                // lookup.
                if (functionLocation == AssignerFunctionLocation.UnknownAssignerFunctionLocation)
                {
                    assignerTrace.TraceEvent(TraceEventType.Error, 0, "AssignById: unknown control and/or function location assigning [{0} {1}] -> [{2} {3}]",
                                            functionId, functionLocation, controlId, AssignerControlLocation.Reciever);
                    return;
                }
                else if (controlLocation != AssignerControlLocation.Reciever)
                {
                    // the control is at a server location so find it
                    ServerLocation controlServerLocation;
                    // A control location that cannot be mapped to a server is logged and the
                    // assignment dropped.
                    if (ServerLocationHelper.ToServerLocation(controlLocation, out controlServerLocation))
                    {
                        // A control location that maps to this assigner's own location falls
                        // through to the local lookup below.
                        if (controlServerLocation != ownLocation)
                        {
                            // Example: the control is on server B, this assigner is A and the
                            // function is given as Reciever; the location is changed to A's
                            // function location, so B looks for the function back at A instead of
                            // on itself.
                            AssignerFunctionLocation firstMemberFunctionLocation = functionLocation;
                            if (functionLocation == AssignerFunctionLocation.Reciever)
                            {
                                // If the mapping fails the error is logged, but the request is
                                // still sent with whatever location the helper wrote out.
                                if(!ServerLocationHelper.ToAssignerFunctionLocation(ownLocation, out firstMemberFunctionLocation))
                                {
                                    assignerTrace.TraceEvent(TraceEventType.Error, 0, "AssignById: failed to map server location {0} to function location.", ownLocation);
                                }
                            }
                            // Remote control: the request goes to that server's client and nothing
                            // more is done locally.
                            MakeRemoteAssignment(controlServerLocation, controlId, functionId, firstMemberFunctionLocation);
                            return;
                        }
                    }
                    else
                    {
                        assignerTrace.TraceEvent(TraceEventType.Error, 0, "AssignById: failed to translate control location {0} to server location.", controlLocation);
                        return;
                    }
                }

                // Find the control
                AssignableControl assignableControl = control ?? FindControlLocally(controlId);
                if (assignableControl != null)
                {
                    // use the given function location when finding the function
                    if(functionLocation == AssignerFunctionLocation.LlcReference)
                    {
                        // LlcReference is treated as a local function, so it is looked up in
                        // allFunctions.
                        functionLocation = AssignerFunctionLocation.Reciever;
                    }
                    // A function instance given by the caller skips FindFunction; otherwise the
                    // lookup may be local, the no-function entry or remote.
                    AssignableFunction assignableFunction = function ?? FindFunction(functionId, functionLocation);
                    if (assignableFunction != null)
                    {
                        Assign(assignableControl, assignableFunction);
                    }
                    else
                    {
                        // Missing functions are logged, not thrown, and the control keeps whatever
                        // it had before.
                        assignerTrace.TraceEvent(TraceEventType.Error, 0, "AssignById could not find function [{0} {1}]",
                                                 functionId, functionLocation);
                    }
                }
                else
                {
                    assignerTrace.TraceEvent(TraceEventType.Error, 0, "AssignById could not find control [{0} {1}]",
                                             controlId, controlLocation);
                }

            }
            catch (Exception except)
            {
                assignerTrace.TraceEvent(TraceEventType.Error, 0, "AssignById FAILED assigning [{0} {1}] -> [{2} {3}]",
                                         functionId, functionLocation, controlId, AssignerControlLocation.Reciever);
                assignerTrace.TraceEvent(TraceEventType.Error, 0, "{0}", except);
                // The error is traced in every case, but the exception only goes on to the caller
                // when the process is set to terminate on unhandled exceptions.
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                {
                    throw;
                }
            }
            finally
            {
                ts = Stopwatch.GetTimestamp() - ts;
                // Interlocked keeps the totals correct when several threads assign at once;
                // ShowStats reads them.
                Interlocked.Add(ref totalTimestampTicks, ts);
                Interlocked.Increment(ref assignByNameCalls);
            }
        }
        #endregion

        #region assigner class: finding a control
        /// <summary>
        /// Find the specified control locally or return null
        /// </summary>
        private AssignerControl FindControlLocally(ControlId controlId)
        {
            // Read lock, so many lookups can run together while AddControl and RemoveControl are
            // kept out.
            controlsLock.EnterReadLock();
            AssignerControl ctrl = null;
            try
            {
                allControls.TryGetValue(controlId.HashU64, out ctrl);
            }
            finally
            {
                controlsLock.ExitReadLock();
            }

            return ctrl;
        }
        #endregion

        #region assigner class: find a locally implemented function
        /// <summary>
        ///Find the locally implemented function with the specified function information or return null.
        /// </summary>
        public AssignerFunction FindFunctionLocally(string functionName, AssignerRegularity functionRegularity,
                                  int functionRegular, int functionIndex)
        {
            // Builds the hash from the four parts without building a FunctionId, then looks it up
            // like the id variant.
            return FindFunctionLocallyByHash(FunctionId.GetHashCodeU64(functionName, functionRegularity, functionRegular, functionIndex));
        }

        /// <summary>
        ///Find the locally implemented function with the specified function information or return null.
        /// </summary>
        public AssignerFunction FindFunctionLocally(FunctionId functionId)
        {
            return FindFunctionLocallyByHash(functionId.HashU64);
        }

        private AssignerFunction FindFunctionLocallyByHash(ulong hash)
        {
            // Read lock on the recursive functions lock; the finally block releases it even if the
            // lookup throws.
            functionsLock.EnterReadLock();
            AssignerFunction func = null;
            try
            {
                allFunctions.TryGetValue(hash, out func);
            }
            finally
            {
                functionsLock.ExitReadLock();
            }

            return func;
        }
        #endregion

        #region assigner class: locate the client
        private RegistryStream FindProxyClient(ServerLocation serverLocation, int clientId)
        {
            // Null is returned when the server is unknown or the wrapper's ExitOptions gives
            // nothing; the Inject methods check for null.
            RegistryStream proxyClient = null;
            SelectionAttribute remoteServer = FindClientFromLocation(serverLocation);
            if (remoteServer != null)
            {
                proxyClient = remoteServer.ExitOptions(clientId);
            }
            else
            {
                assignerTrace.TraceEvent(TraceEventType.Error, 0, "FindProxyFunction cannot find server at location {0}", serverLocation);
            }
            return proxyClient;
        }

        /// <summary>
        /// Runs on a worker task started by InformServiceOfNewRemoteFunctionAdded; a missing server
        /// is only logged.
        /// </summary>
        private void InformNewRemoteFunction(ServerLocation serverLocation, FunctionId functionId)
        {
            SelectionAttribute remoteServer = FindClientFromLocation(serverLocation);
            if (remoteServer != null)
            {
                // The function id is passed to the wrapper's CloseStore method.
                remoteServer.CloseStore(functionId);
            }
            else
            {
                assignerTrace.TraceEvent(TraceEventType.Error, 0, "FindProxyFunction cannot find server at location {0}", serverLocation);
            }
        }

        /// <summary>
        /// Called from the expiry queue; the handles go to the wrapper's IncreaseTemplate method.
        /// </summary>
        private void ExpireProxyFunctionReceivedFromServer(ServerLocation serverLocation, int functionHandle, int controlHandle)
        {
            SelectionAttribute remoteServer = FindClientFromLocation(serverLocation);
            if (remoteServer != null)
            {
                remoteServer.IncreaseTemplate(functionHandle, controlHandle);
            }
            else
            {
                assignerTrace.TraceEvent(TraceEventType.Error, 0, "ExpireProxyFunctionReceivedFromServer cannot find server at location {0}",
                                         serverLocation);
            }
        }
        #endregion

        #region assigner class: remake remote assignments
        /// <summary>
        /// Remake remote assignments for a given server location.
        /// </summary>
        /// \ingroup Assigner
        internal void RemakeRemoteAssignments(ServerLocation serverLocation)
        {
            // An unknown location is silently ignored here, unlike the other remote methods, which
            // log.
            SelectionAttribute remoteServer = FindClientFromLocation(serverLocation);
            if (remoteServer != null)
            {
                // The wrapper's GenerateConnection is called with true.
                remoteServer.GenerateConnection(true);
            }
        }
        #endregion

        #region assigner class: reassign to service
        /// <summary>
        /// Returns true only when a client exists for the location and FindPath reports success;
        /// the count of failed controls is read but not used.
        /// </summary>
        internal bool ReassignToService(ServerLocation serverLocation)
        {
            bool recreated = false;
            SelectionAttribute remoteServer = FindClientFromLocation(serverLocation);
            if (remoteServer != null)
            {
                int controlsFailed;
                recreated = remoteServer.FindPath(true, false, out controlsFailed);
                if (recreated)
                {
                    // UnregisterBookmark is called only after FindPath succeeded; on failure only
                    // the error is traced.
                    remoteServer.UnregisterBookmark();
                }
                else
                {
                    assignerTrace.TraceEvent(TraceEventType.Error, 0, "ReassignToService: failed to recreate proxy controls and remake remote assignments for location {0}.",
                                             serverLocation);
                }
            }
            else
            {
                assignerTrace.TraceEvent(TraceEventType.Error, 0, "ReassignToService: could not find server information for location {0}", serverLocation);
            }
            return recreated;
        }
        #endregion

        #region assigner class: recreate proxy controls
        /// <summary>
        /// Returns false when no client is registered for the location; otherwise returns what
        /// RegisterConfig reports for the instance.
        /// </summary>
        internal bool RecreateProxyControls(ServerLocation serverLocation, int instance)
        {
            bool ok = false;
            SelectionAttribute remoteServer = FindClientFromLocation(serverLocation);
            if (remoteServer != null)
            {
                ok = remoteServer.RegisterConfig(instance);
            }
            return ok;
        }
        #endregion

        #region Remote Assignment support methods.

        /// <summary>
        /// Forces the Assigner to Remake remote assignments for the specified location.
        /// </summary>
        public void RemakeRemoteAssignmentsForLocation(ServerLocation location)
        {
            // Traced at Information level before the lookup, so the request is recorded even if
            // the location is unknown.
            assignerTrace.TraceEvent(TraceEventType.Information, 0, "Remake remote assignments for location {0}", location);

            SelectionAttribute remoteServer = FindClientFromLocation(location);
            if (remoteServer != null)
            {
                // The same UnregisterBookmark call that ReassignToService makes after recreating
                // proxy controls, here made without the recreation step.
                remoteServer.UnregisterBookmark();
            }
            else
            {
                assignerTrace.TraceEvent(TraceEventType.Error, 0, "RemakeRemoteAssignmentsForLocation: could not find server information for location {0}", location);
            }
        }
        #endregion

        #region assigner class: timouts
        /// <summary>
        /// The first store happens one minute after initialisation ends, then once a minute on a
        /// thread pool thread.
        /// </summary>
        private void StartStoreSizesTimer(object sender, EventArgs e)
        {
            // start the timer for a periodic store of collection sizes
            storeSizesTimer = new System.Threading.Timer(StoreCollectionSizes, null, OneMinuteMs, OneMinuteMs);
        }

        /// <summary>
        /// Periodically store our major collection sizes in the process ini file
        /// </summary>
		private void StoreCollectionSizes(object state)
		{
            try
            {
                // The timer callback runs on a thread pool thread, so the debug name is set for
                // each run and cleared in finally.
                ThreadManager.AddAndSetDebugName("Assigner.StoreSizes");
                // Each count is read under its own read lock, never both at once, so this never
                // holds both locks together.
                int funcs = -1;
                functionsLock.EnterReadLock();
                try
                {
                    funcs = allFunctions.Count;
                }
                finally
                {
                    functionsLock.ExitReadLock();
                }

                int controls = -1;
                controlsLock.EnterReadLock();
                try
                {
                    controls = allControls.Count;
                }
                finally
                {
                    controlsLock.ExitReadLock();
                }

                // Example: 120 functions and 80 controls stored, now 130 and 70; the function
                // count rose, so both are written and the stored control count drops to 70.
                if (funcs > lastFunctionCount || controls > lastControlCount)
                {
                    lastFunctionCount = funcs;
                    lastControlCount = controls;

                    IniFile iniFile = IniFileManager.GetProcessIniFile();
                    if (iniFile != null)
                    {
                        iniFile.Set(ControlDictionarySizeKey, lastControlCount);
                        iniFile.Set(FunctionDictionarySizeKey, lastFunctionCount);
                        // TrySave is used, so a failed save does not throw from the timer.
                        iniFile.TrySave();
                    }
                }
            }
            catch (Exception except)
            {
                // Errors go to the trace, and are rethrown on the timer thread only when the
                // process is set to terminate on unhandled exceptions.
                assignerTrace.TraceEvent(TraceEventType.Error, 0, "Failed to store collection sizes {0}", except);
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
		#endregion

        #region assigner class: diagnostics
        private void RegisterDiagnosticCommands()
        {
            // All assigner commands hang off one level added to the shared interpreter at the end
            // of this method.
            CmdLevel assignerCmdLevel = new CmdLevel("ASSigner", "Assigner diagnostics");
            assignerCmdLevel.AddCmd(new Cmd("STats", "Show some interesting stats.", ShowStats));
            assignerCmdLevel.AddCmd(new DockingPaneContext("LFuncs", "[options] List LOCAL functions (case sensitive). Help for options.", ListLocalFunctions).Cmd);
            assignerCmdLevel.AddCmd(new MenuSettings("LPfuncs", "[options] List PROXY functions (case sensitive). Help for options", ListProxyFunctions, null).Cmd);
            assignerCmdLevel.AddCmd(new DirectoryInfo("LCons", "[options] List LOCAL controls (case sensitive). Help for options", ListLocalControls).Cmd);
            assignerCmdLevel.AddCmd(new BookmarkContext("LPCons", "[options] List PROXY controls (case sensitive). Help for options", ListProxyControls, null).Cmd);
            assignerCmdLevel.AddCmd(new Cmd("FCHist", "Show function control histogram.", ShowFunctionControlHistogram));
            // The mandatory argument is read back as an AssignerLatencyMode by SetLatencyCommand.
            assignerCmdLevel.AddCmd(new Cmd("LAtency", "Set the latency mode", SetLatencyCommand, new MandatoryArgument("latency mode", "Latency Mode", new object[0])));
            assignerCmdLevel.AddCmd(new StoreInfo().Cmd);
            assignerCmdLevel.AddCmd(new Cmd("MESSage", "<message> Send a message using the Assigner's status event", SendMessageCommand));
            assignerCmdLevel.AddCmd(new Cmd("Touch", "[-e exclude last] Cause the next function actioned to output its details",
                                          Touch, new SwitchArgument('e', "excludeLast", "Exclude the last function shown from being shown again", new object[0])));
            assignerCmdLevel.AddCmd(new Cmd("SINFO", "Show info on what the server did last", ShowServerInfo));
            assignerCmdLevel.AddCmd(new Cmd("NFIDStats", "Show NetworkFunctionId cache stats.", PRIRORA.NetworkTypes.NetworkFunctionId.ShowCacheStats));
            assignerCmdLevel.AddCmd(new Cmd("ShowTOuched", "Show the (local) assigner functions which are touched", ShowTouched));

            // The client and subscriber levels are stored in fields because remote servers and
            // subscribers added later get them.
            assignerCmdLevel.AddCmd(clientDiagCmds = new CmdLevel("CLients", "Client diagnostics."));
            clientDiagCmds.AddCmd(new Cmd("List", "List all the clients we have.", ListClients));

            assignerCmdLevel.AddCmd(subsDiagCmds = new CmdLevel("SUBscribers", "Subscriber diagnostics."));
            subsDiagCmds.AddCmd(new Cmd("List", "List all the subscribers to our service.", ListSubscribers));

            // Registered only once all subcommands are in place.
            PRIRORA.UtilsLib.Singleton<PRIRORA.CmdInterp.Interp>.Instance.AddCmd(assignerCmdLevel);
        }
        #region Assigner Diag Commands

        private void ShowTouched()
        {
            Console.WriteLine("Listing all touched functions and the surfaces touching them:");
            // Walks allFunctions without taking functionsLock.
            foreach (var func in allFunctions)
            {
                // Functions that return null from TouchedBy are skipped; the others have each
                // short cast to a SurfaceId, with duplicates merged by the set.
                HashSet<short> touchers = func.Value.TouchedBy();
                if( touchers != null)
                {
                    HashSet<SurfaceId> surfaceIds = new HashSet<SurfaceId>();
                    foreach(var touch in touchers)
                    {
                        surfaceIds.Add((SurfaceId)touch);
                    }
                    Console.WriteLine("Function {0} touched by {1}", func, surfaceIds.ToAllString());
                }
            }
        }

        private void ShowServerInfo()
        {
            Console.WriteLine("Last Batch Size: {0}", lastBatchCount);
            Console.WriteLine("Last Batch Rx Time: {0}", lastBatchTime);

            // Fields are copied to locals first so the null check and the use see the same control
            // even if the proxy input thread changes the fields in between.
            var currentControl = currentProxyControl;
            var currentExecutionTimeTicksTimestamp = currentExecutionStartTimestamp;

            if (currentControl == null) Console.WriteLine("No currently executing proxy control.");
            else
            {
                // The elapsed time is the current timestamp minus the start timestamp, converted
                // from Stopwatch ticks to milliseconds.
                Console.WriteLine("Currently executing proxy control (executing for {0}ms):", (Stopwatch.GetTimestamp() - currentExecutionTimeTicksTimestamp).TimestampTicksToMilliseconds());
                currentControl.Show("  ");
            }

            var last = lastProxyControl;

            if (last == null) Console.WriteLine("No last executed proxy control.");
            else
            {
                Console.WriteLine("Last executed proxy control (execution took {0}ms):", lastExecutionTimeTicks.TimestampTicksToMilliseconds());
                last.Show("  ");
            }
        }

        private void Touch(UserArgumentValues args)
        {
            // With -e, the last function shown is excluded from being shown again.
            if (args.ArgumentIsPresent("excludeLast"))
            {
                AssignableFunction.ExcludeLastShownFromTouchTerminalCommand();
            }
            // Sets the static flag on AssignableFunction that the Touch command description says
            // makes the next actioned function print its details.
            AssignableFunction.ToggleQueue = true;
        }

        private void SendMessageCommand()
        {
            // The message is the rest of the command line after the command itself.
            var str = PRIRORA.UtilsLib.Singleton<PRIRORA.CmdInterp.Interp>.Instance.RestOfLine();
            Console.WriteLine("Sending message \"{0}\"", str);
            // Sent through the same status event clients subscribe to, with the short duration.
            RaiseStatusEvent(new MsgEventArgs(str, MsgAssignerArgs.StatusMessageDuration.Short));
        }

        private void ShowStats()
        {
            Console.WriteLine("Assigner stats:");
            Console.WriteLine("  Latency mode [{0}]", assignerLatencyMode);
            // Counts are read without taking the locks, so they are only a snapshot for
            // diagnostics.
            Console.WriteLine("  Number of controls [{0}]", allControls.Count);
            Console.WriteLine("  Number of functions [{0}]", allFunctions.Count);
            Console.WriteLine("  Number of clients [{0}]", subscribers.Count);
            Console.WriteLine("  Number of servers connected [{0}]", remoteServers.Count);
            Console.WriteLine("  Number of calls to assign by name [{0}]", assignByNameCalls);
            // Average is total milliseconds divided by the call count, over all calls since start.
            Console.WriteLine("  Average time taken for assign by name [{0}ms]", totalTimestampTicks.TimestampTicksToMilliseconds() / assignByNameCalls);
            Console.WriteLine("  Total time according to stopwatch [{0}ms]", totalTimestampTicks.TimestampTicksToMilliseconds());
        }

        private AssignableFunction[] ListLocalFunctions(Filter<AssignableFunction> filter)
        {
            // Locks the dictionary object itself rather than functionsLock.
            lock (allFunctions)
            {
                IEnumerable<AssignableFunction> enumer = allFunctions.Values.AsEnumerable();
                // A null filter returns every local function; otherwise the filter chooses from
                // the whole set.
                return filter == null ? enumer.ToArray() : filter(enumer).ToArray();
            }
        }

        private AssignableControl[] ListLocalControls(Filter<AssignableControl> filter)
        {
            lock (allControls)
            {
                // A null filter returns every local control, copied into an array.
                IEnumerable<AssignableControl> enumer = allControls.Values.AsEnumerable();
                return filter == null ? enumer.ToArray() : filter(enumer).ToArray();
            }
        }

        private Dictionary<PRIRORA.NetworkTypes.ComponentType, VectorAttribute> ListProxyControls(PRIRORA.NetworkTypes.ComponentType[] args)
        {
            lock (subscribers)
            {
                var enumer = subscribers.Values.AsEnumerable();
                // With location types given, only subscribers whose endpoint type is among them
                // are kept.
                if (args != null && args.Length > 0) enumer = enumer.Where(cl => args.Contains(cl.UnregisterMenu.ConnectionData.EndpointType));
                // Keyed by each subscriber's endpoint type.
                return enumer.ToDictionary(cl => cl.UnregisterMenu.ConnectionData.EndpointType, cl => cl);
            }
        }

        private void ShowRemoteServerLocations()
        {
            lock (remoteServers)
            {
                // Used by ListProxyFunctions to show which locations are registered when a
                // requested one is not.
                foreach (var val in remoteServers.Keys)
                {
                    Console.WriteLine(val);
                }
            }
        }

        private Dictionary<PRIRORA.NetworkTypes.ServerLocation, SelectionAttribute> ListProxyFunctions(PRIRORA.NetworkTypes.ServerLocation[] args)
        {
            if (args == null)
            {
                lock (remoteServers)
                {
                    // With no arguments, a copy of the whole map is returned so the caller can use
                    // it after the lock is released.
                    return new Dictionary<PRIRORA.NetworkTypes.ServerLocation, SelectionAttribute>(remoteServers);
                }
            }
            else
            {
                // Each requested location maps to its client, or to null when none is registered.
                var dic = args.ToDictionary(l => l, l => FindClientFromLocation(l));
                var kvps = dic.Where(kvp => kvp.Value == null).ToArray();
                // If any requested location is unknown, the known ones are printed and null is
                // returned instead of a partial map.
                if (kvps.Length > 0)
                {
                    Console.WriteLine("No servers registered for location(s) {0} only the following locations are registered:", kvps.AsString());
                    ShowRemoteServerLocations();
                    return null;
                }
                return dic;
            }
        }

        private void ListSubscribers()
        {
            lock (subscribers)
            {
                Console.WriteLine("Remote clients who have subscribed to our service:");
                foreach (int instance in subscribers.Keys)
                {
                    // Indexed by key inside the same lock, so each key is still present.
                    Console.WriteLine("  Subscriber ID {0}: {1}", instance, subscribers[instance]);
                }
            }
        }

        private void ListClients()
        {
            Console.WriteLine("Our clients which allow us to connect to remote servers:");
            lock (remoteServers)
            {
                foreach (var loc in remoteServers.Keys)
                {
                    // Prints each location with its client wrapper while holding the lock.
                    Console.WriteLine("  Client for location {0}: {1}", loc, remoteServers[loc]);
                }
            }
        }

        private void ShowFunctionControlHistogram()
        {
            // 32 buckets; each function is counted in the bucket for its AllocateAssistant value,
            // with anything at or above 31 folded into bucket 31, so 45 is counted in bucket 31.
            int[] counts = new int[32];
            lock (allFunctions)
            {
                foreach (var func in allFunctions.Values)
                {
                    int associates = Math.Min(func.AllocateAssistant, counts.Length - 1);
                    ++counts[associates];
                }
            }

            Console.WriteLine("Num controls per function histogram:");
            for (int i = 0; i < counts.Length; ++i)
            {
                Console.WriteLine(i + " " + counts[i]);
            }
        }

        private void SetLatencyCommand(UserArgumentValues args)
        {
            AssignerLatencyMode mode;
            // Reads the mandatory argument as an enum and applies it through the same path as the
            // public setter.
            args.GetEnumValueForArgument("latency mode", out mode);
            SetAssignerLatencyMode(mode);
            Console.WriteLine("Assigner Latency Mode is now {0}", assignerLatencyMode);
        }
        #endregion
        #endregion

        #region assigner class: turning input handling off & on
        public void DisableInputtimout()
        {
            // Cleared first, so HandleBatchInput stops discarding stale input before each remote
            // server's DisposeTreeNode is called.
            inputTimeoutsEnabled = false;
            lock (remoteServers)
            {
                foreach (KeyValuePair<PRIRORA.NetworkTypes.ServerLocation, SelectionAttribute> pair in remoteServers)
                {
                    pair.Value.DisposeTreeNode();
                }
            }
        }

        public void EnableInputTimoutAfterDelay()
        {
            // Recording the tick count gives a further one minute grace: enabled at tick 200,000,
            // stale input is discarded again only after tick 260,000.
            inputEnabledTickCount = System.Environment.TickCount;
            inputTimeoutsEnabled = true;
            lock (remoteServers)
            {
                foreach (KeyValuePair<PRIRORA.NetworkTypes.ServerLocation, SelectionAttribute> pair in remoteServers)
                {
                    // ConnectNode is called on every registered remote server while the map is
                    // locked.
                    pair.Value.ConnectNode();
                }
            }
        }
        #endregion

        #region Assigner Specific Methods---------------------------
        #region AssignerClient Methods

        /// <summary>
        /// Registers or replaces the subscriber for a client instance id; all errors are logged and
        /// swallowed.
        /// </summary>
        void IAssignerLibSpecific.AddSubscriberInstance(AssignerServiceSubscriberInfo client)
        {
            try
            {
                lock (subscribers)
                {
                    // An existing entry is removed through RemoveSubscriberInstance, so its
                    // FindPage step runs before the new wrapper takes the id; the nested lock on
                    // subscribers is allowed because Monitor locks are re-entrant.
                    if (subscribers.ContainsKey(client.ClientInstanceId))
                    {
                        (this as IAssignerLibSpecific).RemoveSubscriberInstance(client.ClientInstanceId);
                        assignerTrace.TraceEvent(TraceEventType.Information, 0,
                                                 "AddSubscriberInstance updates subscriber: {0}", client.DiagName);
                    }
                    // The new wrapper gets the subscriber command level, so it must exist, which
                    // the constructor ensures.
                    subscribers.Add(client.ClientInstanceId, new VectorAttribute(client, subsDiagCmds));
                    assignerTrace.TraceEvent(TraceEventType.Information, 0,
                                             "AddSubscriberInstance adds subscriber: {0}", client.DiagName);
                }
            }
            catch (Exception except)
            {
                assignerTrace.TraceEvent(TraceEventType.Error, 0,
                                         "AddSubscriberInstance failed with {0}", except);
            }
        }

        /// <summary>
        /// An unknown instance is logged as an error; errors are logged and swallowed.
        /// </summary>
        void IAssignerLibSpecific.RemoveSubscriberInstance(int instance)
        {
            try
            {
                lock (subscribers)
                {
                    // FindSubscriber locks subscribers again, which the same thread may do while
                    // already holding it.
                    VectorAttribute registeredClient = FindSubscriber(instance);
                    if (registeredClient != null)
                    {
                        lock (registeredClient)
                        {
                            // FindPage runs under the subscriber's own lock before the entry
                            // leaves the dictionary.
                            registeredClient.FindPage();
                        }
                        subscribers.Remove(instance);
                        assignerTrace.TraceEvent(TraceEventType.Information, 0, "RemoveSubscriberInstance removes an instance: {0}", instance);
                    }
                    else
                    {
                        assignerTrace.TraceEvent(TraceEventType.Error, 0, "RemoveSubscriberInstance cannot find instance {0} to remove...", instance);
                    }
                }
            }
            catch (Exception except)
            {
                assignerTrace.TraceEvent(TraceEventType.Error, 0,
                                         "RemoveSubscriberInstance failed with {0}", except);
            }
        }
        #endregion

        #region AssignerClient methods
        /// <summary>
        /// A display returned by a remote server is passed on to the proxy client
        /// which holds the proxy function for it.
        /// </summary>
		private void InjectProxyDisplay(ServerLocation serverLocation, int functionHandle, ValueEventArgs display)
		{
            try
            {
                // The function handle selects the proxy client within the server's wrapper; an
                // unknown server or handle ends the method quietly.
                RegistryStream proxyClient = FindProxyClient(serverLocation, functionHandle);
                if (proxyClient != null)
                {
                    // EditView decides the route: false sends the display through SendToDisplays,
                    // true hands it to ResolveSymbol.
                    if (proxyClient.EditView() == false)
                    {
                        proxyClient.SendToDisplays(display);
                    }
                    else
                    {
                        proxyClient.ResolveSymbol(display);
                    }
                }
            }
            catch (Exception except)
            {
                assignerTrace.TraceEvent(TraceEventType.Error, 0,
                                         "InjectProxyDisplay failed with {0}", except);
            }
		}

        /// <summary>
        /// The preparation and control information returned by a remote server is passed on to
        /// the proxy client which holds the proxy function for it.
        /// </summary>
        private void InjectProxyPrepareAndControlInfo(ServerLocation serverLocation, int functionHandle, int controlHandle, PrepareEventArgs prepare)
        {
            try
            {
                RegistryStream proxyClient =
                    FindProxyClient(serverLocation, functionHandle);
                if (proxyClient != null)
                {
                    if (proxyClient.EditView() == false)
                    {
                        // ChangeImage is given the control handle before HideComponent is called
                        // with the prepare data and true.
                        proxyClient.ChangeImage = controlHandle;
                        proxyClient.HideComponent(prepare, true);
                    }
                    else
                    {
                        // With EditView true, the prepare data goes to ResolveSymbol instead and
                        // the control handle is not stored.
                        proxyClient.ResolveSymbol(prepare);
                    }
                }
            }
            catch (Exception except)
            {
                assignerTrace.TraceEvent(TraceEventType.Error, 0,
                                         "InjectProxyPrepareAndControlInfo failed with {0}", except);
            }
        }

        void IAssignerLibSpecific.InjectProxyDisplayMessage(ServerLocation serverLocation, int instanceId, MsgEventArgs message)
        {
            try
            {
                // The instance id is used to find the proxy client; nothing is sent if none is
                // found.
                RegistryStream registryStream = FindProxyClient(serverLocation, instanceId);
                if (registryStream != null) registryStream.SendMessage(message);
            }
            catch (Exception except)
            {
                assignerTrace.TraceEvent(TraceEventType.Error, 0,
                                         "InjectProxyDisplayMessage failed with {0}", except);
            }
        }

        void IAssignerLibSpecific.InjectProxyAllDisplayMessage(ServerLocation serverLocation, int instanceId, MsgEventArgs message)
        {
            try
            {
                // Same lookup as InjectProxyDisplayMessage, but the message goes through
                // AllSendMessage.
                RegistryStream registryStream = FindProxyClient(serverLocation, instanceId);
                if (registryStream != null) registryStream.AllSendMessage(message);
            }
            catch (Exception except)
            {
                assignerTrace.TraceEvent(TraceEventType.Error, 0,
                                         "InjectProxyAllDisplayMessage failed with {0}", except);
            }
        }

        /// <summary>
        /// Tell the client for the given server location, on a worker task, that a new function has been added there.
        /// </summary>
        private void InformServiceOfNewRemoteFunctionAdded(ServerLocation serverLocation, FunctionId functionId)
        {
            // Runs on a task so HandleBatchDisplay does not wait on the remote client call; errors
            // are traced inside the task.
            Task.Run(() =>
            {
                try
                {
                    ThreadManager.AddAndSetDebugName("InformNewRemoteFunctionAdded");
                    InformNewRemoteFunction(serverLocation, functionId);
                }
                catch (Exception except)
                {
                    assignerTrace.TraceEvent(TraceEventType.Error, 0, "InformNewRemoteFunctionAdded: {0}", except);
                }
                finally
                {
                    ThreadManager.ClearDebugName();
                }
            });
		}

        /// <summary>
        /// Find the name of the client by instace id (just for diagnostics).
        /// </summary>
        private string GetClientComponentTypeString(int instance)
        {
            // Only used to make log messages readable, so every failure returns a marker string
            // instead of throwing.
            try
            {
                VectorAttribute client = FindSubscriber(instance);
                if (client != null)
                {
                    AssignerServiceSubscriberInfo subInfo = client.UnregisterMenu;
                    if(subInfo != null)
                    {
                        ClientConnectionData connectionData = subInfo.ConnectionData;
                        if(connectionData != null)
                        {
                            ComponentType type = connectionData.EndpointType;
                            // The endpoint type of the subscriber's connection, as text.
                            return type.ToString();
                        }
                        return "NoConnectionData";
                    }
                    return "NoSubscriberInfo";
                }
                return "UnknownSubscriber";
            }
            catch(Exception except)
            {
                assignerTrace.TraceEvent(TraceEventType.Error, 0, "GetClientComponentTypeString: Failed because {0}", except);
            }
            // Reached only when an exception was caught above.
            return "FaileToGetType";
        }

        /// <summary>
        /// A subscriber asks for a proxy control on one of our local functions.  The proxy
        /// control is made by the subscriber's client and assigned to the function.
        /// </summary>
		int IAssignerLibSpecific.CreateProxyControl(int subscriberInstance, int controlHandle, FunctionId functionId)
		{
            // One proxy control is created at a time across all subscribers and threads.
            lock (createProxyControlLock)
            {
                try
                {
                    assignerTrace.TraceEvent(TraceEventType.Verbose, 0, "Assigner: CreateProxyControl: called for {0} FunHan: {1} Inst: {2}", functionId, controlHandle, subscriberInstance);

                    // Only local functions can be given proxy controls, so the lookup is fixed to
                    // Reciever.
                    AssignableFunction proxyFunction = FindFunction(functionId, AssignerFunctionLocation.Reciever);

                    if (proxyFunction == null)
                    {
                        assignerTrace.TraceEvent(TraceEventType.Error, 0, "CreateProxyControl failed to find function {0} for {1} instance {2}",
                                                 functionId, GetClientComponentTypeString(subscriberInstance), subscriberInstance);
                        // -1 tells the caller no proxy control was made; it is also returned when
                        // the subscriber is missing or an exception occurs.
                        return -1;
                    }
                    else
                    {
                        int proxyCount = -1;
                        VectorAttribute registeredClient = FindSubscriber(subscriberInstance);
                        if (registeredClient != null)
                        {
                            AssignableControl newProxyControl;
                            lock (registeredClient)
                            {
                                // The subscriber is locked only while FindResource builds the
                                // control and sets the count; the assignment below runs after that
                                // lock is released.
                                newProxyControl = registeredClient.FindResource(functionId, controlHandle, out proxyCount);
                            }
                            // The new proxy control is given the local function through the same
                            // Assign path as local controls.
                            Assign(newProxyControl, proxyFunction);
                        }
                        else
                        {
                            assignerTrace.TraceEvent(TraceEventType.Error, 0, 
                                "Assigner: CreateProxyControl: failed to find subscriber for instance ID {0}", subscriberInstance);
                        }

                        assignerTrace.TraceEvent(TraceEventType.Verbose, 0, "Assigner: CreateProxyControl: returning {0}", proxyCount);
                        // The count written by FindResource, or -1 if the subscriber was not
                        // found.
                        return proxyCount;
                    }
                }
                catch (Exception except)
                {
                    assignerTrace.TraceEvent(TraceEventType.Error, 0, "CreateProxyControl failed with {0}", except);
                    return -1;
                }
            }
        }

        /// <summary>
        /// The function handle has expired so we need to let the subscriber's client
        /// know so the client has the handle freed.
        /// </summary>
		void IAssignerLibSpecific.ExpireProxyControl(int instance, int functionHandle, int controlHandle, FunctionId functionId)
		{
            try
            {
                // The handles and function id are passed on to the subscriber's ViewDeployment
                // under its lock.
                VectorAttribute registeredClient = FindSubscriber(instance);
                if (registeredClient != null)
                {
                    lock (registeredClient)
                    {
                        registeredClient.ViewDeployment(functionHandle, controlHandle, functionId);
                    }
                }
                else
                {
                    assignerTrace.TraceEvent(TraceEventType.Error, 0, "Assigner: ExpireProxyControl: failed to find subscriber for instance ID {0}", instance);
                }
            }
            catch (Exception except)
            {
                assignerTrace.TraceEvent(TraceEventType.Error, 0, "ExpireProxyControl failed with {0}", except);
            }
		}

        private void ProcessProxyInput(int instance, int control, ValueEventArgs value)
        {
			try
			{
                VectorAttribute client = FindSubscriber(instance);
                if (client != null)
                {
                    GroupSite ctrl;
                    // The subscriber is locked only while the control handle is resolved, not
                    // while input is sent.
                    lock(client)
                    {
                        ctrl = client.ResolveActivity(control);
                    }
                    if (ctrl != null)
                    {
                        // Start time and control are recorded before Send so SINFO can show a call
                        // that is still running.
                        currentExecutionStartTimestamp = Stopwatch.GetTimestamp();
                        currentProxyControl = ctrl;
                        // Each input is stamped with the sending subscriber's surface id before it
                        // reaches the control.
                        value.SurfaceId = (short)client.UnregisterMenu.SurfaceId;
                        ctrl.Send(value);
                        lastProxyControl = currentProxyControl;
                        // Duration in Stopwatch ticks; currentProxyControl goes back to null so
                        // SINFO reports nothing running.
                        lastExecutionTimeTicks = Stopwatch.GetTimestamp() - currentExecutionStartTimestamp;
                        currentProxyControl = null;
                    }
                    else
                    {
                        assignerTrace.TraceEvent(TraceEventType.Error, 0,
                        "InjectProxyInput: Could not find the proxy control {0}", control);
                    }
                }
                else
                {
                    assignerTrace.TraceEvent(TraceEventType.Error, 0,
                    "InjectProxyInput: Unable to find client for client instance ID {0}", instance);
                }
            }
            catch (Exception except)
            {
                assignerTrace.TraceEvent(TraceEventType.Error, 0,
                                         "InjectProxyInput: Failed with {0}", except);
            }
        }

        /// <summary>
        /// Recieved the batch from a subscriber.  Each element is queued for creating or expiring
        /// a proxy control, for input, or leads to an assignment for the client.
        /// </summary>
		void IAssignerLibSpecific.HandleBatchInput(int instance, AssignerBatchSend batch)
		{
		    // Sorts each element of a client batch onto a queue, or makes an assignment request,
		    // without waiting for the work itself.
		    try
		    {
		        VectorAttribute client = FindSubscriber(instance);
		        // A batch from an unknown client is dropped as a whole.
		        if (client == null)
		        {
		            assignerTrace.TraceEvent(TraceEventType.Error, 0,
		                "HandleBatchInput: Cannot find subscriber info for client {0}", instance);
		            return;
		        }

                // Kept for SINFO only.
                lastBatchCount = batch.Batch.Count;
                lastBatchTime = DateTime.Now;

		        foreach( AssignerBatchElem batchElem in batch.Batch)
		        {
                    // UncheckPackage is checked before every element; once it is false the
                    // remaining elements of the batch are dropped.
                    if (!client.UncheckPackage)
                    {
                        return;
                    }

		            if (batchElem is CreateProxyControlBatchElem)
		            {
                        // Pooled wrapper carrying the client id with the element; the queue
                        // handler frees it when done.
                        ClientBatchElement elem = ClientBatchElement.MemoryPool.Get();
		                elem.ClientInstanceId = instance;
		                elem.Elem = batchElem as CreateProxyControlBatchElem;
                        createProxyControlQueue.Enqueue(elem);
                    }
                    else if (batchElem is EpireProxyControlBatchElem)
                    {
                        ClientBatchElement elem = ClientBatchElement.MemoryPool.Get();
                        elem.ClientInstanceId = instance;
                        elem.Elem = batchElem as EpireProxyControlBatchElem;
                        expireProxyControlQueue.Enqueue(elem);
                    }
                    else if (batchElem is SendProxyInputBatchElem)
                    {
                        // Stale only when timeouts are on, more than a minute has passed since
                        // they were enabled, the element has an add time, and it is over 1000 ms
                        // old; example: added at 50,000, now 51,500, so 51,000 < 51,500 and it is
                        // stale with a delay of 1,500.
                        if (inputTimeoutsEnabled && System.Environment.TickCount - inputEnabledTickCount > OneMinuteMs && batchElem.AddTime != 0 && batchElem.AddTime + staleInputDelayMs < (long)EnvironmentEx.TickCount64)
                        {
                            // Element and delay are copied to locals so the task gets this
                            // element's values and not those of later loop steps.
                            AssignerBatchElem staleElem = batchElem;
                            long delay = (long)EnvironmentEx.TickCount64 - staleElem.AddTime;
                            // The stale element is not queued; the complaint runs on a task so the
                            // batch loop is not held up.
                            Task.Run(() => ComplainAboutStaleInput(client, staleElem, delay));
                        }
                        else
                        {
                            ClientBatchElement elem = ClientBatchElement.MemoryPool.Get();
                            elem.ClientInstanceId = instance;
                            elem.Elem = batchElem as SendProxyInputBatchElem;
                            proxyInputQueue.Enqueue(elem);
                        }
		            }
                    else if (batchElem is MakeAssignmentBatchElem)
                    {
                        // Assignment requests are not queued here; they go to the pending
                        // dictionary and the assignment thread.
                        var make = batchElem as MakeAssignmentBatchElem;
                        (this as IAssignerLibSpecific).MakeAssigmentForClient(instance, make.ControlId, make.FunctionId, make.FunctionLocation);
                    }
		        }
			}
			catch (Exception except)
			{
                assignerTrace.TraceEvent(TraceEventType.Error, 0,
                                         "BatchInput failed with {0}", except);
			}
		}

        /// <summary>
        /// Discard an input that arrived too late, asking the subscriber to resynchronise
        /// no more than once every two seconds.
        /// </summary>
        private void ComplainAboutStaleInput(VectorAttribute client, AssignerBatchElem batchElem, long delay)
        {
            // Runs on a task from HandleBatchInput; all errors are traced and the debug name is
            // cleared in finally.
            try
            {
                ThreadManager.AddAndSetDebugName("Stale input complaint");
                // Used when the control handle does not resolve, so the log still gets a name.
                string controlName = "Could not find control!";
                GroupSite ctrl;
                lock (client)
                {
                    ctrl = client.ResolveActivity(((SendProxyInputBatchElem)batchElem).ControlHandle);
                }
                if (ctrl != null)
                {
                    controlName = ctrl.ToString();
                }
                // Example: last request at tick 10,000; at 11,500 no request is sent, at 12,001
                // one is sent and the tick is recorded.
                if (System.Environment.TickCount > lastResynchroniseRequestTickCount + ResynchroniseIntervalMs)
                {
                    lastResynchroniseRequestTickCount = System.Environment.TickCount;
                    // Asks the service to send the resynchronise request to this subscriber's
                    // info.
                    TheAssigner.Service.BackgroundSpecificPleaseResynchronise(client.UnregisterMenu);
                    assignerTrace.TraceEvent(TraceEventType.Error, 0, "Requesting that subscriber {0} resynchronise due to stale input.",
                                             client.UnregisterMenu.DiagName);
                }
                // Logged for every stale element, even when no resynchronise request was sent.
                assignerTrace.TraceEvent(TraceEventType.Error, 0, "Discarding stale input element for control {0} value {1} arrived after {2}mS",
                                         controlName, ((SendProxyInputBatchElem)batchElem).Value, delay);
            }
            catch (Exception except)
            {
                assignerTrace.TraceEvent(TraceEventType.Error, 0,
                                         "HandleBatchInput: Got exception trying to complain about stale input: {0}", except);
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        /// <summary> 
        /// For all the proxy prepares and control information returned by a server.
        /// </summary>
        /// <param name="serverInstanceId">Actually the server instance Id we created with</param>
        /// <param name="clientsIdeaOfServerLocation">What the client thinks the location (and hence the proxy control location) should be.  Of this server.</param>
        /// <param name="batch">The batch of returned elements.</param>                                 
        public void HandleBatchDisplay(int serverInstanceId, ServerLocation clientsIdeaOfServerLocation, AssignerBatchSend batch)
		{
			// Sorts each returned element without waiting for the work; all errors are logged and
			// swallowed.
			try
			{
                foreach( AssignerBatchElem batchElem in batch.Batch)
                {
                    // Displays, prepares and expired handles share one queue, so their order
                    // within a batch is kept.
                    if (batchElem is ReturnProxyDisplayBatchElem ||
                        batchElem is ReturnProxyPrepareAndControlInfoBatchElem ||
                        batchElem is ReturnExpiredFunctionHandleBatchElem)
                    {
                        // The location the client expects for this server travels with each
                        // element and selects the remote client when the element is handled.
                        ServerBatchElement elem = ServerBatchElement.MemoryPool.Get();
                        elem.ClientsIdeaOfServerLocation = clientsIdeaOfServerLocation;
                        elem.Elem = batchElem;
                        proxyPrepareDisplayQueue.Enqueue(elem);
                    }
                    else if (batchElem is ReturnNewFunctionAddedElem)
                    {
                        var ele = batchElem as ReturnNewFunctionAddedElem;
                        // New function notices go straight to a worker task instead of the queue;
                        // other element types are ignored.
                        InformServiceOfNewRemoteFunctionAdded(clientsIdeaOfServerLocation, ele.FunctionId);
                    }
            }
			}
			catch (Exception except)
			{
                assignerTrace.TraceEvent(TraceEventType.Error, 0,
                                         "ReturnBatch failed with {0}", except);
			}
		}
		#endregion

        #region MakeAssignmentForClient methods
        void IAssignerLibSpecific.MakeAssigmentForClient(int instance, ControlId controlId, FunctionId functionId, AssignerFunctionLocation functionLocation)
        {
            // Built outside the lock so the lock is held only for the dictionary update.
            ClientAssignment assignment = new ClientAssignment(instance, controlId, functionId, functionLocation);
            lock (pendingAssignmentsLock)
            {
                // A request for a control that is already pending replaces the older one, so only
                // the newest assignment per control is made.
                if (pendingAssignments != null && pendingAssignments.ContainsKey(controlId.HashU64))
                {
                    pendingAssignments[controlId.HashU64] = assignment;
                }
                else
                {
                    if (pendingAssignments == null)
                    {
                        // Created on demand because the assignment thread swaps the dictionary for
                        // null each time it takes the batch.
                        pendingAssignments = new Dictionary<ulong, ClientAssignment>();
                    }
                    pendingAssignments.Add(controlId.HashU64, assignment);
                }
            }
            // Signalled after the lock is released; the thread will take this request on its next
            // wake-up.
            makeAssignmentEvent.Set();
        }

        /// <summary>
        /// Thread which makes the assignments requested by the clients.
        /// </summary>
        /// \ingroup Assigner
        private void MakeAssignmentForClientThread()
        {
            // Runs until shutdown, taking all pending assignments each time it is woken.
            ThreadManager.Add();

            while (!LifetimeManagement.ApplicationIsShuttingDown)
            {
                // Waits with no timeout, so a shutdown is only noticed after the next signal.
                makeAssignmentEvent.WaitOne();

                Dictionary<ulong, ClientAssignment> copiedDic;
                lock (pendingAssignmentsLock)
                {
                    // The whole dictionary is taken and replaced with null under the lock, so new
                    // requests go into a fresh dictionary while this batch is worked.
                    copiedDic = pendingAssignments;
                    pendingAssignments = null;
                }

                if (copiedDic != null)
                {
                    foreach (var kvp in copiedDic)
                    {
                        try
                        {
                            // Requests from clients that have since left are dropped with an
                            // error.
                            if(FindSubscriber(kvp.Value.ClientInstanceId) != null)
                            {
                                var elem = new MakeAssignmentBatchElem() { ControlId = kvp.Value.ControlId, FunctionId = kvp.Value.FunctionId, FunctionLocation = kvp.Value.FunctionLocation };
                                var evt = ServerBatchElement.MemoryPool.Get();
                                evt.Elem = elem;
                                // Reset before queuing so an earlier Set cannot end the wait
                                // before this assignment is made.
                                assignmentDoneEvent.Reset();
                                // Queued on the prepare/display queue, so the assignment runs in
                                // order with the displays and prepares from servers.
                                proxyPrepareDisplayQueue.Enqueue(evt);
                                // Waits up to one second for ProxyPrepareDisplayAction to finish
                                // the assignment; after a timeout the next one is queued anyway.
                                assignmentDoneEvent.WaitOne(1000);
                            }
                            else
                            {
                                assignerTrace.TraceEvent(TraceEventType.Error, 0, 
                                    "MakeAssignmentForClientThread: Unable to find client for client instance ID {0}",
                                    kvp.Value.ClientInstanceId);
                            }
                        }
                        catch (Exception except)
                        {
                            assignerTrace.TraceEvent(TraceEventType.Error, 0,
                                                     "MakeAssignmentForClientThread: failed with {0}", except);
                        }
                    }
                }
            }
        }

        private void StartMakeAssignmentForClientThread(object sender, EventArgs e)
        {
            // A background thread, so it does not keep the process alive at exit.
            Thread thread = new Thread(new ThreadStart(MakeAssignmentForClientThread));
            thread.IsBackground = true;
            thread.Name = "Assigner Make Assignment For Client";

            thread.Start();
            ThreadManager.Add(thread);
        }
        #endregion

        #region Queue up the function calls
        private void ProxyInputQueueAction(ClientBatchElement elem)
        {
            try
            {
                // The element is freed only after the input is processed; on an exception it is
                // not freed.
                ProcessProxyInput(elem.ClientInstanceId,
                                      (elem.Elem as SendProxyInputBatchElem).ControlHandle,
                                       (elem.Elem as SendProxyInputBatchElem).Value);
                elem.Free();
            }
            catch (Exception except)
            {
                assignerTrace.TraceEvent(TraceEventType.Error, 0,
                                         "ProxyInputQueueAction: Error handling proxy input {0}", except);
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                {
                    throw;
                }
            }
        }

        private void CreateProxyInputQueue()
		{
            // Normal priority, so client input is handled ahead of the lower priority expiry
            // queues.
            proxyInputQueue = new PcDataQueue<ClientBatchElement>( "Assigner Handle Proxy Input", assignerTrace, ProxyInputQueueAction, ThreadPriority.Normal);
		}

		private void ProxyPrepareDisplayAction(ServerBatchElement elem)
		{
            try
            {
                // Each element type is passed to its handler and freed once handled.
                if (elem.Elem is ReturnProxyDisplayBatchElem)
                {
                    ReturnProxyDisplayBatchElem displayElem = elem.Elem as ReturnProxyDisplayBatchElem;
                    InjectProxyDisplay(elem.ClientsIdeaOfServerLocation, displayElem.FunctionHandle, displayElem.Display);
                    elem.Free();
                }
                else if (elem.Elem is ReturnProxyPrepareAndControlInfoBatchElem)
                {
                    ReturnProxyPrepareAndControlInfoBatchElem prepElem = elem.Elem as ReturnProxyPrepareAndControlInfoBatchElem;
                    InjectProxyPrepareAndControlInfo(elem.ClientsIdeaOfServerLocation, prepElem.FunctionHandle,
						prepElem.ControlHandle, prepElem.Prepare);
                    elem.Free();
                }
                else if (elem.Elem is MakeAssignmentBatchElem)
                {
                    MakeAssignmentBatchElem makeAssignmentElem = elem.Elem as MakeAssignmentBatchElem;
                    // Client assignments are made locally with the control location fixed to
                    // Reciever.
                    AssignById(makeAssignmentElem.ControlId, AssignerControlLocation.Reciever,
                        makeAssignmentElem.FunctionId, makeAssignmentElem.FunctionLocation);
                    // Set after the assignment call returns, which releases the wait in
                    // MakeAssignmentForClientThread.
                    assignmentDoneEvent.Set();
                    elem.Free();
                }
                else if (elem.Elem is ReturnExpiredFunctionHandleBatchElem)
                {
                    // Not freed here: the same element is passed on and freed by
                    // ProxyFunctionExpireAction.
                    proxyFunctionExpireQueue.Enqueue(elem);
                }
                else
                {
                    // Unknown elements are only logged.
                    assignerTrace.TraceEvent(TraceEventType.Error, 0,
                                             "ProxyPrepareDisplayAction: Unexpected item {0}", elem.Elem);
                }
            }
            catch (Exception except)
            {
                assignerTrace.TraceEvent(TraceEventType.Error, 0,
                                         "ProxyPrepareDisplayAction: Error handling proxy prepare/display {0}", except);
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                {
                    throw;
                }
            }
		}

        private void CreateProxyPrepareDisplayQueue()
        {
			// Normal priority; this queue also carries the client assignments.
			proxyPrepareDisplayQueue = new PcDataQueue<ServerBatchElement>( "Assigner Handle Proxy Prepare/Display", assignerTrace, ProxyPrepareDisplayAction, ThreadPriority.Normal);
		}

		private void ProxyFunctionExpireAction(ServerBatchElement elem)
		{
            try
            {
                // Elements of any other type are freed without being handled.
                if (elem.Elem is ReturnExpiredFunctionHandleBatchElem)
                {
                    ReturnExpiredFunctionHandleBatchElem expRetElem = elem.Elem as ReturnExpiredFunctionHandleBatchElem;
                    // Passes the handles to the server's client wrapper for that location.
                    ExpireProxyFunctionReceivedFromServer(elem.ClientsIdeaOfServerLocation,
                            expRetElem.FunctionHandle, expRetElem.ControlHandle);
                }
                elem.Free();
            }
            catch (Exception except)
            {
                assignerTrace.TraceEvent(TraceEventType.Error, 0,
                                         "ProxyFunctionExpireAction: Error handling proxy function expiry {0}", except);
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                {
                    throw;
                }
            }
		}

        private void CreateProxyFunctionExpireQueue()
		{
            // Lowest priority, so expiries wait behind displays, prepares and inputs.
            proxyFunctionExpireQueue = new PcDataQueue<ServerBatchElement>("Assigner Handle Proxy Function Expiry", assignerTrace, ProxyFunctionExpireAction, ThreadPriority.Lowest);
        }
        
        private void CreateProxyControlAction(ClientBatchElement elem)
		{
            try
            {
                // The element's FunctionHandle is passed as the controlHandle argument of
                // CreateProxyControl; the returned count is not used.
                if (elem.Elem is CreateProxyControlBatchElem)
                {
                    (this as IAssignerLibSpecific).CreateProxyControl(elem.ClientInstanceId,
                        (elem.Elem as CreateProxyControlBatchElem).FunctionHandle,
                        (elem.Elem as CreateProxyControlBatchElem).FunctionId);
                }
                else
                {
                    assignerTrace.TraceEvent(TraceEventType.Error, 0,
                        "CreateProxyControlAction: Unexpected type of element.");
                }
                // Freed whether or not the element had the expected type.
                elem.Free();
            }
            catch (Exception except)
            {
                assignerTrace.TraceEvent(TraceEventType.Error, 0,
                                         "CreateProxyControlAction: Error handling proxy function creation {0}", except);
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                {
                    throw;
                }
            }
		}

        private void CreateCreateProxyControlQueue()
        {
			// Below normal priority: after inputs and displays, ahead of expiries.
			createProxyControlQueue = new PcDataQueue<ClientBatchElement>( "Assigner Create Proxy Control Queue", assignerTrace, CreateProxyControlAction, ThreadPriority.BelowNormal);
		}

		private void ExpireProxyControlAction(ClientBatchElement elem)
		{
            try
            {
                // The element's ControlHandle and FunctionHandle are passed, in that order, as the
                // second and third arguments of ExpireProxyControl.
                if (elem.Elem is EpireProxyControlBatchElem)
                {
                    (this as IAssignerLibSpecific).
                        ExpireProxyControl(elem.ClientInstanceId,
                        (elem.Elem as EpireProxyControlBatchElem).ControlHandle,
                        (elem.Elem as EpireProxyControlBatchElem).FunctionHandle,
                        (elem.Elem as EpireProxyControlBatchElem).FunctionId);
                }
                else
                {
                    assignerTrace.TraceEvent(TraceEventType.Error, 0,
                                             "ExpireProxyControlAction: Unexpected type of element.");
                }
                elem.Free();
            }
            catch (Exception except)
            {
                // Unlike the other handlers, this one never rethrows, whatever the process
                // setting.
                assignerTrace.TraceEvent(TraceEventType.Error, 0,
                    "HandleBatchInput: EpireProxyControl: {0}", except);
            }
		}

        private void CreateExpireProxyControlQueue()
		{
            // Lowest priority, like the function expiry queue.
            expireProxyControlQueue = new PcDataQueue<ClientBatchElement>( "Assigner Expire Proxy Control Queue", assignerTrace, ExpireProxyControlAction, ThreadPriority.Lowest);
        }
        #endregion

        #region Some other functions
        void IAssignerLibSpecific.SendStatusMessage(MsgEventArgs eventArgs)
        {
            // Lets the service raise the same status event as the MESSage command.
            RaiseStatusEvent(eventArgs);
        }
        #endregion
        #endregion        
        
        #region Low LatencyMode
        /// <summary>
        /// Only change the latency mode when on a console (or pretending to be) and
        /// memory use is not high.
        /// </summary>
        private void SetGcLatencyMode(GCLatencyMode mode)
        {
            // Not on a console, the GC latency mode is never changed by this method.
            if (ProcessUtil.IsOnAConsole || ProcessUtil.PretendOnAConsole)
            {
                // During high memory use every change is skipped, so the Interactive mode set by
                // OnHighMemoryUse stays.
                if (!highMemoryUse)
                {
                    GCSettings.LatencyMode = mode;
                }
            }
        }
        
        #region Diag stuff
        private void OnHighMemoryUse(object source, EventArgs eventArgs)
        {
            highMemoryUse = true;
            // Set directly instead of through SetGcLatencyMode, so it applies even when not on a
            // console.
            GCSettings.LatencyMode = GCLatencyMode.Interactive;
        }

        private void OnReturnedToNormalMemoryUse(object o, EventArgs eventArgs)
        {
            highMemoryUse = false;
            // Reapplies the stored mode now that the high memory guard is cleared.
            SetAssignerLatencyMode(assignerLatencyMode);
        }
        #endregion

        #region latency mode as public
        /// <summary>
        /// public version in case the AssignerLatencyMode is changed after instantiation
        /// </summary>
        public void SetAssignerLatencyMode(AssignerLatencyMode latencyMode)
        {
            // Stored first, so later calls to EnterLowLatencyModeIfRequired and the switch-off
            // thread see the new mode even if SetGcLatencyMode skips the change.
            assignerLatencyMode = latencyMode;

            switch (latencyMode)
            {
                case AssignerLatencyMode.Normal:
                    // Normal keeps the GC in Interactive mode.
                    SetGcLatencyMode(GCLatencyMode.Interactive);
                    break;

                case AssignerLatencyMode.AlwaysSustainedLow:
                    // The switch-off thread never leaves sustained low latency in this mode.
                    SetGcLatencyMode(GCLatencyMode.SustainedLowLatency);
                    break;

                case AssignerLatencyMode.SustainedLowWhenThingsChange:
                    // Starts in Interactive; EnterLowLatencyModeIfRequired switches to sustained
                    // low latency when things change and the thread switches back.
                    SetGcLatencyMode(GCLatencyMode.Interactive);
                    break;
            }
        }
        /// <summary>
        /// Allow clients to access the AssignerMode as an enum.
        /// </summary>
        public AssignerLatencyMode GetAssignerLatencyMode()
        {
            return assignerLatencyMode;
        }
        #endregion

        #region switching low latency on and off

        /// <summary>
        /// Enter low latency mode when things change, if the latency mode asks for it.
        /// </summary>
        internal void EnterLowLatencyModeIfRequired()
        {
            // Only the two low latency modes react; Normal does nothing here.
            if (assignerLatencyMode == AssignerLatencyMode.SustainedLowWhenThingsChange ||
                assignerLatencyMode == AssignerLatencyMode.AlwaysSustainedLow)
            {
                // Ignored while the application is still initialising.
                if (!LifetimeManagement.ApplicationIsInitialising)
                {
                    // The mode is only set when not already on, but the start tick below is
                    // refreshed every time, so each change pushes the switch back later.
                    if (GCSettings.LatencyMode != GCLatencyMode.SustainedLowLatency)
                    {
                        SetGcLatencyMode(GCLatencyMode.SustainedLowLatency);
                        assignerTrace.TraceEvent(TraceEventType.Information, 0, "Enter low latency mode...");
                    }
                    // Example: refreshed at tick 100,000; the switch-off thread leaves low latency
                    // on its first check at or after tick 105,000.
                    lowLatencyStartTickCount = System.Environment.TickCount;
                }
            }
        }

        /// <summary>
        /// This thread leaves low latency mode some time after it was entered,
        /// unless low latency is always wanted.
        /// </summary>
        /// \ingroup Assigner
        private void SwitchOffLowLatencyThread()
        {
            // Runs until shutdown, checking every 5 seconds.
            ThreadManager.Add();
            try
            {
                const int TIMEOUT_CHECK_MS = 5000;
                while (!LifetimeManagement.ApplicationIsShuttingDown)
                {
                    // Leaves low latency only when the mode is not AlwaysSustainedLow, at least
                    // 5000 ms have passed since the last refresh, and the GC is not already
                    // Interactive.
                    if (assignerLatencyMode != AssignerLatencyMode.AlwaysSustainedLow &&
                        System.Environment.TickCount >= lowLatencyStartTickCount + TIMEOUT_CHECK_MS &&
                        GCSettings.LatencyMode != GCLatencyMode.Interactive)
                    {
                        SetGcLatencyMode(GCLatencyMode.Interactive);
                        assignerTrace.TraceEvent(TraceEventType.Information, 0, "Leave low latency mode...");
                    }
                    // Sleeps between checks, so a shutdown is noticed within one period.
                    Thread.Sleep(LowLatencyCheckPeriodMs);
                }
            }
            catch (Exception except)
            {
                assignerTrace.TraceEvent(TraceEventType.Error, 0, "Switch off low latency thread exits with error {0}", except);
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                {
                    throw;
                }
            }
        }
		
		private void StartSwitchOffLowLatencyThread(object o, EventArgs e)
		{
            // The thread is only started on a console, since SetGcLatencyMode changes nothing
            // elsewhere.
            if (ProcessUtil.IsOnAConsole || ProcessUtil.PretendOnAConsole)
            {
                Thread thread = new Thread(new ThreadStart(SwitchOffLowLatencyThread));
                thread.IsBackground = true;
                thread.Name = "Switch off low latency";
                // Lowest priority background thread; it does not keep the process alive.
                thread.Priority = ThreadPriority.Lowest;

                thread.Start();
                ThreadManager.Add(thread);
            }
		}
        #endregion
        #endregion

        #region nested types
        /// <summary>
        /// An assignment requested by a client, waiting to be made.
        /// </summary>
        private class ClientAssignment
        {
            /// <summary>
            /// Immutable record of one client request; MakeAssignmentForClientThread turns it into
            /// a MakeAssignmentBatchElem.
            /// </summary>
            private readonly int clientInstanceId;
            private readonly ControlId controlId;
            private readonly FunctionId functionId;
            private readonly AssignerFunctionLocation functionLocation;

            public ClientAssignment(int clientInstanceId, ControlId controlId, FunctionId functionId, AssignerFunctionLocation functionLocation)
            {
                this.clientInstanceId = clientInstanceId;
                this.controlId = controlId;
                this.functionId = functionId;
                this.functionLocation = functionLocation;
            }

            public int ClientInstanceId { get { return clientInstanceId; } }
            public ControlId ControlId { get { return controlId; } }
            public FunctionId FunctionId { get { return functionId; } }
            public AssignerFunctionLocation FunctionLocation { get { return functionLocation; } }
        }

        /// <summary>
        /// Pooled batch element received from a client.
        /// </summary>
        private class ClientBatchElement : PRIRORA.UtilsLib.MemoryPool.IMemoryPoolable
        {
            /// <summary>
            /// One pool for all client elements; Get hands out an element and Free returns it,
            /// after which it must not be used again.
            /// </summary>
            private static readonly PRIRORA.UtilsLib.MemoryPool.MemoryPool<ClientBatchElement> memoryPool = new PRIRORA.UtilsLib.MemoryPool.MemoryPool<ClientBatchElement>(true);
            private int clientInstanceId;
            private AssignerBatchElem elem;

            public static PRIRORA.UtilsLib.MemoryPool.MemoryPool<ClientBatchElement> MemoryPool { get { return memoryPool; } }

            public int ClientInstanceId
            {
                get { return clientInstanceId; }
                set { clientInstanceId = value; }
            }

            public AssignerBatchElem Elem
            {
                get { return elem; }
                set { elem = value; }
            }

            /// <summary>
            /// Clears the client id and element so a reused wrapper carries nothing from its last
            /// use.
            /// </summary>
            public void Reset()
            {
                ClientInstanceId = 0;
                Elem = null;
            }

            public void Free()
            {
                // Gives this wrapper back to the shared pool; the queue handlers call it once the
                // element is done.
                MemoryPool.Free(this);
            }
        }

        /// <summary>
        /// Pooled batch element returned by a server.
        /// </summary>
        private class ServerBatchElement : PRIRORA.UtilsLib.MemoryPool.IMemoryPoolable
        {
            /// <summary>
            /// One pool for all server elements, used by HandleBatchDisplay and the assignment
            /// thread.
            /// </summary>
            private static readonly PRIRORA.UtilsLib.MemoryPool.MemoryPool<ServerBatchElement> memoryPool = new PRIRORA.UtilsLib.MemoryPool.MemoryPool<ServerBatchElement>(true);
            private ServerLocation clientsIdeaOfServerLocation;
            private AssignerBatchElem elem;

            public static PRIRORA.UtilsLib.MemoryPool.MemoryPool<ServerBatchElement> MemoryPool { get { return memoryPool; } }

            public ServerLocation ClientsIdeaOfServerLocation
            {
                get { return clientsIdeaOfServerLocation; }
                set { clientsIdeaOfServerLocation = value; }
            }

            public AssignerBatchElem Elem
            {
                get { return elem; }
                set { elem = value; }
            }

            public void Reset()
            {
                // Resets the location to its default and drops the element reference before reuse.
                ClientsIdeaOfServerLocation = default(ServerLocation);
                Elem = null;
            }

            public void Free()
            {
                // Called once per element: by ProxyPrepareDisplayAction, or for expired handles by
                // ProxyFunctionExpireAction.
                MemoryPool.Free(this);
            }
        }
        #endregion
    }
    #endregion
}
#endregion
