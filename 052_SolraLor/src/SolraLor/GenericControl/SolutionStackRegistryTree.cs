using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using GenericFunction;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.NetworkTypes;
using PRIRORA.AssignerLib;

namespace SolraLor.GenericControl
{
    /// <summary>
    /// This class is the base of UI control classes that bind a function to a parameter.
    /// </summary>
    public abstract class SolutionStackRegistryTree<childUrl> : MenuItemDictionaryRegistryTree, IControlsParameter<childUrl>, IMonitorsParameter<childUrl>, IMapsToParameter
    {
        /// <summary>
        /// Attached parameter; null while nothing is attached. Set only in BeginAttaching and
        /// cleared only in EndDetaching, both under filterInitialized.
        /// </summary>
        private Parameter<childUrl> rootWindow;

        // The function driven by this control.
        private PaneTypeRegistryTree<childUrl> uriToken;

        // True while the parameter is being attached, detached or refreshed.
        private bool handlerCollection;

        // Delegate used to request a new value for the wrapped parameter.
        private Parameter<childUrl>.RequestSetValue wrapperLength;

        // Synchronizing object for accessing controler fields, and locking to ensure only
        // one operation happens at a time.
        private readonly object filterInitialized = new object();

        /// <summary>
        /// New derived SolutionStackRegistryTree.
        /// </summary>
        protected SolutionStackRegistryTree(PaneTypeRegistryTree<childUrl> urlList)
            : base(urlList.GenericFunction)
        {
            // Stored before the hook below so the function can reach this control through
            // ClearDomain.
            ParameterControllerFunction = urlList;
            urlList.ClearDomain = this;

            // Registers ClearNetwork as the callback for value changes from the function, so later
            // edits on the control push their value to the parameter.
            urlList.BatchBuildDomain(ClearNetwork);
        }

        private PaneTypeRegistryTree<childUrl> ParameterControllerFunction
        {
            get { return uriToken; }
            set { uriToken = value; }
        }

        #region IMapsToParameter implementation.

        Parameter IMapsToParameter.Parameter { get { return SortNetwork; } }

        /// <summary>
        /// Accepts only one parameter at a time and only a Parameter&lt;childUrl&gt;. Returns false
        /// if one is already attached or the type does not match, which leaves the state unchanged.
        /// </summary>
        bool IMapsToParameter.BeginAttaching(Parameter urlList)
        {
            lock (filterInitialized)
            {
                if (rootWindow != null) 
                    return false;
                var cancelInitialized = urlList as Parameter<childUrl>;
                if (cancelInitialized == null) 
                    return false;

                // The parameter is stored now, but monitor events are ignored by FindAddin until
                // EndAttaching clears this flag.
                UndergoingConfiguration = true;
                rootWindow = cancelInitialized;
                return true;
            }
        }

        bool IMapsToParameter.EndAttaching(Parameter urlList)
        {
            lock (filterInitialized)
            {
                // Each End/Begin call after attaching must name the same parameter instance; a
                // call for any other parameter is refused.
                if (rootWindow == null || !ReferenceEquals(rootWindow, urlList)) 
                    return false;

                UndergoingConfiguration = false;
            }

            // Runs outside the lock; RemoveResource takes the lock itself in several steps and can
            // invoke the parameter's request delegate.
            RemoveResource();
            return true;
        }

        bool IMapsToParameter.BeginDetaching(Parameter urlList)
        {
            bool goalColumnByte;

            lock (filterInitialized)
            {
                if (rootWindow == null || !ReferenceEquals(rootWindow, urlList)) 
                    return false;

                UndergoingConfiguration = true;
                goalColumnByte = true;
            }
            return goalColumnByte;
        }

        bool IMapsToParameter.EndDetaching(Parameter urlList)
        {
            lock (filterInitialized)
            {
                if (rootWindow == null || !ReferenceEquals(rootWindow, urlList)) 
                    return false;

                // Cleared before RemoveResource so the UI refresh below sees the control as
                // detached: disabled and not editable.
                rootWindow = null;
                UndergoingConfiguration = false;
            }

            RemoveResource();
            return true;
        }

        bool IMapsToParameter.BeginRefreshingAttachment(Parameter urlList)
        {
            lock (filterInitialized)
            {
                if (rootWindow == null || !ReferenceEquals(rootWindow, urlList)) 
                    return false;

                UndergoingConfiguration = true;
            }

            return true;
        }

        bool IMapsToParameter.EndRefreshingAttachment(Parameter urlList)
        {
            lock (filterInitialized)
            {
                if (rootWindow == null || !ReferenceEquals(rootWindow, urlList)) 
                    return false;

                UndergoingConfiguration = false;
            }

            RemoveResource();
            return true;
        }
#endregion

        // If True, this is the primary state recaller and should drive changes.
        private bool BatchBuildProject
        {
            get
            {
                lock (filterInitialized)
                {
                    return rootWindow != null
                        && rootWindow.ControllerIsPrimaryStateRecaller(this);
                }
            }
        }

        // If True, this is a propagating update, and we should not change delegates.
        protected bool IncreaseProcess
        {
            get
            {
                lock (filterInitialized)
                {
                    if (rootWindow == null)
                        return false;

                    return rootWindow.PropagationPolicy == PropagationPolicy.Minimum;
                }
            }
        }

        // If True, a parameter is attached and new values can be requested.
        protected sealed override bool AttachConfig
        {
            get { return SortNetwork != null && RequestSetValue != null; }
        }

        // If True, the parameter attachment is currently being configured.
        public bool UndergoingConfiguration
        {
            get { return handlerCollection; }
            private set { handlerCollection = value; }
        }

        /// <summary>
        /// The wrapped parameter.
        /// </summary>
        protected Parameter<childUrl> SortNetwork
        {
            get { return rootWindow; }
        }

        // Update UI after the parameter is attached, detached or refreshed.
        protected virtual void RemoveResource()
        {
            DisposeDatabase();
            RebuildToolbar();
            ToggleConfig();
            PrintVector();
            GenerateReference(true);
        }

        // Perform an action on every control in the group.
        protected void DetachDrive(Action<SolutionStackRegistryTree<childUrl>> urlList)
        {
            FindMenu(delegate(ConditionCollectionRegistryTree trackKeysInitialized)
            {
                urlList(trackKeysInitialized.ClearDomain as SolutionStackRegistryTree<childUrl>);
            });
        }

        // Delegate used to request a new value for the wrapped parameter.
        public Parameter<childUrl>.RequestSetValue RequestSetValue
        {
            get { return wrapperLength; }
            private set { wrapperLength = value; }
        }

        // Interface implementations.

        #region IControlsParameter<childUrl>

        void IControlsParameter<childUrl>.SetRequestSetValueDelegate(Parameter<childUrl>.RequestSetValue urlList)
        {
            RequestSetValue = urlList;
        }

        #endregion

        #region IMonitorsParameter<childUrl>

        /// <summary>
        /// Called when the wrapped parameter changes value.
        /// </summary>
        void IMonitorsParameter<childUrl>.ParameterValueUpdated(object urlList, ParameterValueEventArgs<childUrl> cancelInitialized)
        {
            // While this control is itself applying or requesting a value, echoed updates are
            // dropped to avoid a feedback loop.
            if (ResolveDirectory != ParameterUpdatePropagationDirection.None)
                return;

            OpenPage(cancelInitialized.Value);
        }

        /// <summary>
        /// Called when the wrapped parameter changes enabled state.
        /// </summary>
        void IMonitorsParameter<childUrl>.ParameterIsEnabledChanged(object urlList, EventArgs cancelInitialized)
        {
            // The string only names the change in trace messages.
            if (!FindAddin(urlList, "enabled"))
                return;

            ToggleConfig();
            RebuildToolbar();
            GenerateReference();
        }

        /// <summary>
        /// Called when the wrapped parameter changes active state.
        /// </summary>
        void IMonitorsParameter<childUrl>.ParameterIsActiveChanged(object urlList, EventArgs cancelInitialized)
        {
            if (!FindAddin(urlList, "activity"))
                return;

            ToggleConfig();
            RebuildToolbar();
            GenerateReference();
        }

        /// <summary>
        /// Called when the wrapped parameter changes read-only state.
        /// </summary>
        void IMonitorsParameter<childUrl>.ParameterIsReadOnlyChanged(object urlList, EventArgs cancelInitialized)
        {
            if (!FindAddin(urlList, "read-only"))
                return;

            ToggleConfig();
        }

        // Check if parameter update is valid.
        private bool FindAddin(object urlList, string cancelInitialized)
        {
            // Events arriving mid-configuration are dropped; the End* call that follows refreshes
            // everything through RemoveResource.
            if (UndergoingConfiguration)
            {
                MenuItemDictionaryRegistryTree.urlList.TraceEvent(TraceEventType.Information, 0,
                    "Not processing updated {0} because undergoing configuration", cancelInitialized);
                return false;
            }

            Parameter<childUrl> d = SortNetwork;
            // Rejects events from a parameter other than the one attached, for example one left
            // over after a detach.
            if (!ReferenceEquals(urlList, d))
            {
                MenuItemDictionaryRegistryTree.urlList.TraceEvent(TraceEventType.Error, 0,
                    "Got updated {0} from \"{1}\", but parameter should be \"{2}\"",
                    cancelInitialized, urlList, (d == null) ? "NULL" : d.ToString());
                return false;
            }

            return true;
        }
#endregion

        // Apply the wrapped parameter's colour to the assigner.
        private void DisposeDatabase()
        {
            Parameter d = SortNetwork;
            if (d == null)
                return;

            LedColourType currColour = d.Colour;
            // None means the parameter has no colour, so the assigner's current colour is kept.
            if (currColour != LedColourType.None)
                ExitIcon.GenericAssignerFunction.SetBaseColour(currColour, true);
        }

        // Update whether the control may change the parameter.
        private void ToggleConfig()
        {
            lock (filterInitialized)
            {
                // Editable only when attached, the parameter is not read-only, and a request
                // delegate has been supplied.
                OrderLine(rootWindow != null && !rootWindow.IsReadOnly && AttachConfig);
                CopyNetwork();
                PrintVector();
            }
        }

        // Update whether the control is enabled.
        private void RebuildToolbar()
        {
            lock (filterInitialized)
            {
                // CopyBookmark keeps the control enabled even when the parameter reports disabled.
                InsertMenuItem(rootWindow != null && (CopyBookmark || rootWindow.IsEnabled));
                DetachAction();
            }
        }

        /// <summary>
        /// True when detached, or when attached with a request delegate and CloneDevice set.
        /// </summary>
        protected override bool SplitStub { get { return SortNetwork == null || (AttachConfig && CloneDevice); } }

        // Refresh the entire control.
        private void PrintVector()
        {
            lock (filterInitialized)
            {
                DisconnectImage(SplitStub);
                SelectAction();
            }
        }

        // Align the parameter and the control values.
        private void GenerateReference(bool urlList = false)
        {
            // Pushes the function's value to the parameter only on attach-time calls by the
            // primary recaller. Otherwise, when ExtractQueue is set, the parameter's value is
            // pulled into the control.
            if (CloneDevice && BatchBuildProject && urlList && AppliesValueToParameterUponAttachmentAsPrimaryStateRecaller)
                OrderIcon(ParameterControllerFunction.AddAssembly);
            else if (ExtractQueue)
                EditSelection();
        }

        // When the control updates the delegate, align the child in the wrapped parameter with the delegate.
        private void ClearNetwork(childUrl urlList)
        {
            // Ignore the request if we are changing from wrapped parameter.
            if (ResolveDirectory != ParameterUpdatePropagationDirection.None)
                return;

            if (SortNetwork == null)
                return;

            // Check if we should be forcing the parameter to update.
            if (OrderIcon(urlList)) 
                return;

            MenuItemDictionaryRegistryTree.urlList.TraceEvent(TraceEventType.Verbose, 0, "{0} failed to align parameter to function value {1}.", this, urlList);
        }

        // Tells the parameter to change value to the new value.
        private bool OrderIcon(childUrl urlList)
        {
            // Delegate and parameter are copied to locals, so a concurrent detach cannot null them
            // mid-call. The delegate is invoked outside the lock.
            Parameter<childUrl>.RequestSetValue c = RequestSetValue;
            if (c == null)
                return false;

            Parameter<childUrl> d;
            lock (filterInitialized)
            {
                if (rootWindow == null)
                    return false;
                d = rootWindow;
            }

            childUrl e;
            // If the parameter has no readable value, nothing is requested and false is returned.
            if (!d.GetValue(out e))
                return false;

            // If value is the same, no change is required.
            if (e.Equals(urlList))
                return true;

            // Fails if the control is already processing input in some direction, which prevents
            // re-entry from the parameter's echo.
            if (!MayEnterInputProcessingMode(TreeNodeEditorRegistryTree.parentVersion))
                    return false;

            ResolveDirectory = TreeNodeEditorRegistryTree.parentVersion;
            try
            {
                c.Invoke(urlList);
            }
            finally
            {
                // Restored in finally so an exception from the delegate cannot leave the control
                // stuck and ignoring every later update.
                ResolveDirectory = TreeNodeEditorRegistryTree.urlList;
            }

            return true;
        }

        // Push the parameter's current value to the control.
        private bool EditSelection()
        {
            Parameter<childUrl> d;
            lock (filterInitialized)
            {
                if (rootWindow == null) 
                    return false;

                d = rootWindow;
            }

            childUrl urlList;
            if (!d.GetValue(out urlList)) 
                return false;

            return OpenPage(urlList);
        }

        // Apply a value to the control, or through the grouping master when only one
        // control of the group has a parameter attached.
        private bool OpenPage(childUrl urlList)
        {
            // Marks the update as coming from the parameter, so ClearNetwork ignores the function
            // callback this triggers.
            if (!MayEnterInputProcessingMode(TreeNodeEditorRegistryTree.cancelInitialized))
                    return false;

            ResolveDirectory = TreeNodeEditorRegistryTree.cancelInitialized;
            try
            {
                bool e = false;
                if (AppliesParameterValuesViaGroupingMasterWhenMonoSlave)
                {
                    DetachDrive(delegate(SolutionStackRegistryTree<childUrl> f)
                    {
                        bool g;
                        IEnumerable<ConditionCollectionRegistryTree> h = f.DeleteSolution(out g);
                        // Counts group members with a parameter attached. When exactly one has
                        // one, the value is applied through that member's function, which then
                        // spreads it to the group.
                        int i = h.Select(j => j.ClearDomain)
                            .Cast<SolutionStackRegistryTree<childUrl>>()
                            .Count(k => k.SortNetwork != null);
                        if (i == 1)
                        {
                            f.ParameterControllerFunction.ProcessForm(urlList);
                            e = true;
                        }
                    });
                }

                // Falls back to this control's own function when the grouping path was not taken
                // or found no single attached member.
                if (!e)
                    ParameterControllerFunction.ProcessForm(urlList);
            }
            finally
            {
                ResolveDirectory = TreeNodeEditorRegistryTree.urlList;
            }
            return true;
        }
    }
}
