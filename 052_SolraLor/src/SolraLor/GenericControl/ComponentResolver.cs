/*
 * Base class for controllers that sit on a ComponentContext and keep two flags, PrintWindow and
 * CloneMenu. PrintWindow is mirrored into the input validity of the context's assigner function
 * and CloneMenu into its output validity, and each flag raises its own event when it changes. When
 * the context's grouping is a PluginLayout, a controller can recompute one of its states from its
 * peers: the state is true if any StoreSerializer from NavigateSolution holds a controller with
 * that state set. A controller can also push such a recompute onto the controllers of the
 * StoreSerializer items from UnregisterOutline. Subclasses supply GenerateSelection and CheckForm,
 * and CheckForm feeds JoinSymbol.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using GenericFunction;
using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.SolraLor;
using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification="Not many dependencies")]
    [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly", Justification="Should probably always have a parent opject")]
    public abstract class ComponentResolver
    {
        private readonly ComponentContext uriHandle;
        private bool pathCache;
        private bool uriCache;

        protected ComponentResolver(ComponentContext queryID)
        {
            uriHandle = queryID;

            // Starts the assigner function as invalid, while both flags start false until a
            // subclass sets them.
            Exit.GenericAssignerFunction.SetValidity(false);
        }

        public ComponentContext Exit
        {
            get { return uriHandle; }
        }

        /// <summary>
        /// Set through ToggleDirectory. The setter ignores repeated values, so previousHandler
        /// fires only on a real change.
        /// </summary>
        public bool PrintWindow
        {
            get { return pathCache; }
            private set
            {
                if (pathCache == value)
                    return;
                pathCache = value;
                SaveSelection();
            }
        }
        /// <summary>
        /// Set through ConnectPlugin. Like PrintWindow, it raises activePropStore only when the
        /// value actually changes.
        /// </summary>
        public bool CloneMenu
        {
            get { return uriCache; }
            private set
            {
                if (uriCache == value)
                    return;
                uriCache = value;
                DeleteToolbox();
            }
        }

        /// <summary>
        /// Default false. MenuItemEditor uses it so that an override can keep the output flag on
        /// while its parameter is disabled.
        /// </summary>
        protected virtual bool SaveDialog { get { return false; } }
        protected abstract bool GenerateSelection { get; }
        
        protected abstract bool CheckForm { get; }
        
        /// <summary>
        /// Runs the given step on the controller held by each StoreSerializer from
        /// UnregisterOutline. Nothing happens without a PluginLayout grouping.
        /// </summary>
        private void SaveContext(Action<ComponentResolver> queryID)
        {
            if (Exit.GenericGrouping is PluginLayout iplugin)
                foreach (StoreSerializer block in iplugin.UnregisterOutline().OfType<StoreSerializer>())
                    queryID(block.FreeNetwork);
        }

        /// <summary>
        /// Sets one of this controller's states from its peers. With no PluginLayout grouping, or
        /// no peer that matches, the setter gets false. Example: if two NavigateSolution peers
        /// report PrintWindow false and true, DeployIcon calls ToggleDirectory(true).
        /// </summary>
        private void ToggleMethod(Func<ComponentResolver, bool> queryID, Action<bool> activeFont)
        {
            bool anyPeer = false;
            if (Exit.GenericGrouping is PluginLayout iplugin)
                anyPeer = iplugin.NavigateSolution().OfType<StoreSerializer>().Select(FreeDevice).Any(queryID);
            
            activeFont(anyPeer);
        }

        /// <summary>
        /// The three protected fan-out methods make every UnregisterOutline controller recompute
        /// its own PrintWindow, CloneMenu or JoinSymbol state from its NavigateSolution peers.
        /// </summary>
        protected void ViewCondition() => SaveContext(CloseEmulator);

        protected void ClearPath() => SaveContext(DeployAspect);

        private void DeployIcon() => ToggleMethod(GenerateReference, ToggleDirectory);

        private void ResolveServer() => ToggleMethod(ExtractPackage, ConnectPlugin);

        protected void ToggleControl() => SaveContext(CleanDockingPane);

        private void AttachPage() => ToggleMethod(SplitFunction, JoinSymbol);

        /// <summary>
        /// Acts only when the storage is a SnapshotStorageGenericStorage. A true argument leads to
        /// DisableActivator(false), and false leads to DisableActivator(true).
        /// </summary>
        protected void JoinSymbol(bool queryID)
        {
            if (Exit.GenericStorage is SnapshotStorageGenericStorage activeStorage)
            {
                sessionCache.TraceEvent(TraceEventType.Verbose, 0, "{0} SetSnapshotValuePlayoutAllowed to {1}", this, queryID);
                activeStorage.DisableActivator(!queryID);
            }
        }

        /// <summary>
        /// Recomputes both flags from the peers, the input side first.
        /// </summary>
        public void AttachRegistry()
        {
            DeployIcon();
            ResolveServer();
        }
        
        /// <summary>
        /// Gives Required when true and Ignored when false. The flag is set first, so
        /// previousHandler fires before the validity call.
        /// </summary>
        protected void ToggleDirectory(bool queryID)
        {
            PrintWindow = queryID;
            Exit.GenericAssignerFunction.SetInputValidity(queryID ? InputValidity.Required : InputValidity.Ignored, true);
        }
        /// <summary>
        /// Gives AlwaysValid when true and Ignored when false, after CloneMenu has been updated.
        /// </summary>
        protected void ConnectPlugin(bool queryID)
        {
            CloneMenu = queryID;
            Exit.GenericAssignerFunction.SetOutputValidity(queryID ? OutputValidity.AlwaysValid : OutputValidity.Ignored, true);
        }

        /// <summary>
        /// Raised only from SaveSelection. The delegate is copied to a local so that an unsubscribe
        /// between the null check and the call cannot null it.
        /// </summary>
        public event EventHandler previousHandler;
        private void SaveSelection()
        {
            var handler = previousHandler;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        public event EventHandler activePropStore;
        private void DeleteToolbox()
        {
            var handler = activePropStore;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
        
        /// <summary>
        /// One static trace source, shared by every controller instance.
        /// </summary>
        protected static PRIRORA.Severity.SeverityTraceSource sessionCache = new PRIRORA.Severity.SeverityTraceSource("ParameterController", true);
        
        /// <summary>
        /// Method-group helpers for the fan-out and peer checks above. Each one reads or triggers a
        /// single state on another controller.
        /// </summary>
        private static ComponentResolver FreeDevice(StoreSerializer queryID) => queryID.FreeNetwork;

        private static void CloseEmulator(ComponentResolver queryID) => queryID.DeployIcon();
        private static void DeployAspect(ComponentResolver queryID) => queryID.ResolveServer();

        private static bool GenerateReference(ComponentResolver queryID) => queryID.PrintWindow;
        private static bool ExtractPackage(ComponentResolver queryID) => queryID.CloneMenu;

        private static void CleanDockingPane(ComponentResolver queryID) => queryID.AttachPage();
        
        private static bool SplitFunction(ComponentResolver queryID) => queryID.CheckForm;
    }
}
