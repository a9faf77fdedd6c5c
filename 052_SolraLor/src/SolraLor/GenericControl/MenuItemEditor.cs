/*
 * Binds a function to one attached Parameter and keeps their values, validity flags and snapshot
 * state in step. Attachment runs through IMapsToParameter Begin and End pairs under a single lock.
 * Between a Begin and its End, UndergoingConfiguration makes enabled and active notifications be
 * dropped, and each successful End call runs EnableControl to recompute everything. Values reach
 * the function from the parameter through ParameterValueUpdated and JoinXmlFile, which call
 * SortDatabase. Values reach the parameter from the function through EnableAspect and UpdatePath,
 * which call the RequestSetValue delegate. The nameHandle flag stops each write from echoing back.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.Severity;

namespace SolraLor.GenericControl
{
    /// <summary> Standard plugin. Does all management of value and value source count. Also prints debug if plugin. </summary>
    /// <typeparam name="queryID"> The type of parameter that this plugin represents. </typeparam>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification="Dunno how to deal with it")]
    public abstract class MenuItemEditor<queryID> : ComponentResolver, IControlsParameter<queryID>, IMonitorsParameter<queryID>, IMapsToParameter
    {
        /// <summary>
        /// The attached parameter, or null when detached. Every read and write of it takes the
        /// namesDisposed lock.
        /// </summary>
        private Parameter<queryID> parentFont;
        private readonly object namesDisposed = new object();

        /// <summary>
        /// Reentrancy guard, set while a value is passed between function and parameter, so the
        /// echo of that write is ignored instead of bouncing back. It is not guarded by the lock.
        /// </summary>
        private bool nameHandle;

        private ReferenceHelper<queryID> ParameterControllerFunction
        {
            get { return propStoreLength; }
            set { propStoreLength = value; }
        }
        private ReferenceHelper<queryID> propStoreLength;

        /// <summary> Creates a new standard plugin. </summary>
        /// <param name="function"> The function inside of which this plugin will be created. </param>
        protected MenuItemEditor(ReferenceHelper<queryID> function)
            : base(function.FreeEditor)
        {
            // The function gets a back-reference to this controller, and EnableAspect is handed to
            // the function as the path for its values into the parameter.
            ParameterControllerFunction = function;
            function.FreeNetwork = this;
            function.AllocateLine(EnableAspect);
        }

        string IMapsToParameter.Name => Exit.GenericAssignerFunction.Name;

        Parameter IMapsToParameter.Parameter => SearchMenu;

        /// <summary>
        /// Accepts only when nothing is attached and the parameter is of this controller's type;
        /// otherwise it returns false and leaves the state unchanged. On success it enters
        /// configuration mode, which EndAttaching ends.
        /// </summary>
        bool IMapsToParameter.BeginAttaching(Parameter parameter)
        {
            lock (namesDisposed)
            {
                if (parentFont != null)
                    return false;

                if (!(parameter is Parameter<queryID> iParameterPassive))
                    return false;

                UndergoingConfiguration = true;
                parentFont = iParameterPassive;
            }
            return true;
        }

        /// <summary>
        /// Must receive the same instance that BeginAttaching stored. It then leaves configuration
        /// mode and recomputes all states with EnableControl, outside the lock.
        /// </summary>
        bool IMapsToParameter.EndAttaching(Parameter parameter)
        {
            lock (namesDisposed)
            {
                if ((parentFont == null) || (!(ReferenceEquals(parentFont, parameter))))
                    return false;
                
                UndergoingConfiguration = false;
            }
            EnableControl();
            return true;
        }

        /// <summary>
        /// These Begin and End methods reject, by a reference check, any parameter other than the
        /// attached one.
        /// </summary>
        bool IMapsToParameter.BeginDetaching(Parameter parameter)
        {
            lock (namesDisposed)
            {
                if ((parentFont == null) || (!(ReferenceEquals(parentFont, parameter))))
                    return false;

                UndergoingConfiguration = true;
            }
            return true;
        }

        bool IMapsToParameter.EndDetaching(Parameter parameter)
        {
            lock (namesDisposed)
            {
                if ((parentFont == null) || (!(ReferenceEquals(parentFont, parameter))))
                    return false;

                // Clearing the parameter before EnableControl makes both flags recompute as false,
                // so input and output validity fall back to Ignored.
                parentFont = null;

                UndergoingConfiguration = false;
            }
            EnableControl();
            return true;
        }

        bool IMapsToParameter.BeginRefreshingAttachment(Parameter parameter)
        {
            lock (namesDisposed)
            {
                if ((parentFont == null) || (!(ReferenceEquals(parentFont, parameter))))
                    return false;

                UndergoingConfiguration = true;
            }
            return true;
        }

        bool IMapsToParameter.EndRefreshingAttachment(Parameter parameter)
        {
            lock (namesDisposed)
            {
                if ((parentFont == null) || (!(ReferenceEquals(parentFont, parameter))))
                    return false;

                UndergoingConfiguration = false;
            }
            EnableControl();
            return true;
        }

        /// <summary>
        /// True only when a parameter is attached, it has exactly one controller, and
        /// GenerateSelection holds. Example: with ControllerCount 2 this is false, so DetachView
        /// will not push the function value into that parameter.
        /// </summary>
        private bool ResolveFile
        {
            get
            {
                lock (namesDisposed)
                {
                    if (parentFont == null)
                        return false;

                    return parentFont.ControllerCount == 1 && GenerateSelection;
                }
            }
        }
        /// <summary>
        /// Needs both an attached parameter and the delegate that arrives through
        /// SetRequestSetValueDelegate.
        /// </summary>
        protected sealed override bool GenerateSelection { get { return SearchMenu != null && RequestSetValue != null; } }

        /// <summary>
        /// While true, enabled and active change notifications are logged and dropped. The End
        /// methods recompute everything afterwards.
        /// </summary>
        public bool UndergoingConfiguration
        {
            get { return firstHandler; }
            private set { firstHandler = value; }
        }

        private bool firstHandler;
        protected Parameter<queryID> SearchMenu
        {
            get { return parentFont; }
        }
        /// <summary>
        /// The order matters: output flag, then input flag, then JoinSymbol state, then value sync.
        /// DetachView reads the PrintWindow and CloneMenu values set just before it.
        /// </summary>
        protected virtual void EnableControl()
        {
            FreeMenu();
            SplitProject();
            DeployReference();
            DetachView();
        }

        public Parameter<queryID>.RequestSetValue RequestSetValue
        {
            get { return currentCaption; }
            private set
            {
                currentCaption = value;
            }
        }

        private Parameter<queryID>.RequestSetValue currentCaption;

        void IControlsParameter<queryID>.SetRequestSetValueDelegate(Parameter<queryID>.RequestSetValue requestSetValue)
        {
            RequestSetValue = requestSetValue;
        }

        /// <summary>
        /// Parameter-to-function path. Notifications from any other sender are logged as errors and
        /// ignored. While nameHandle is set, the update is an echo of this controller's own write
        /// and is dropped.
        /// </summary>
        void IMonitorsParameter<queryID>.ParameterValueUpdated(object sender, ParameterValueEventArgs<queryID> activeFont)
        {
            Parameter<queryID> parameter = SearchMenu;
            if (sender != parameter)
            {
                sessionCache.TraceEvent(TraceEventType.Error, 0, "Got updated value from \"{0}\", but my parameter is \"{1}\"", sender, (parameter != null) ? (parameter.ToString()) : ("NULL"));
                return;
            }

            if (nameHandle)
                return;

            nameHandle = true;
            ParameterControllerFunction.SortDatabase(activeFont.Value);
            nameHandle = false;
        }

        /// <summary>
        /// Recomputes both flags and syncs the value, but does not touch the state that
        /// DeployReference sets.
        /// </summary>
        void IMonitorsParameter<queryID>.ParameterIsEnabledChanged(object sender, EventArgs activeFont)
        {
            if (UndergoingConfiguration)
            {
                sessionCache.TraceEvent(TraceEventType.Information, 0, "Not processing updated enabled state because undergoing configuration");
                return;
            }

            Parameter<queryID> parameter = SearchMenu;
            if (sender != parameter)
            {
                sessionCache.TraceEvent(TraceEventType.Error, 0, "Got updated enabled state from \"{0}\", but parameter should be \"{1}\"", sender, (parameter != null) ? (parameter.ToString()) : ("NULL"));
                return;
            }

            SplitProject();
            FreeMenu();
            DetachView();
        }

        void IMonitorsParameter<queryID>.ParameterIsActiveChanged(object sender, EventArgs activeFont)
        {
            if (UndergoingConfiguration)
            {
                sessionCache.TraceEvent(TraceEventType.Information, 0, "Not processing updated activity because undergoing configuration");
                return;
            }

            var parameter = SearchMenu;
            if (sender != parameter)
            {
                sessionCache.TraceEvent(TraceEventType.Error, 0, "Got updated activity from \"{0}\", but parameter should be \"{1}\"", sender, (parameter != null) ? (parameter.ToString()) : ("NULL"));
                return;
            }

            SplitProject();
            FreeMenu();
            DetachView();
        }

        /// <summary>
        /// The input flag is true only when a parameter is attached, it is enabled, and
        /// GenerateSelection holds. The peers then recompute their own flags.
        /// </summary>
        private void SplitProject()
        {
            lock (namesDisposed)
            {
                ToggleDirectory((parentFont != null) && parentFont.IsEnabled && GenerateSelection);
                ViewCondition();
            }
        }

        /// <summary>
        /// The output flag is true when a parameter is attached and either it is enabled or
        /// SaveDialog returns true. The peers then recompute their own flags.
        /// </summary>
        private void FreeMenu()
        {
            lock (namesDisposed)
            {
                ConnectPlugin((parentFont != null) && (SaveDialog || parentFont.IsEnabled));
                ClearPath();
            }
        }
        
        /// <summary>
        /// True when detached, so an unattached controller still passes true to JoinSymbol.
        /// </summary>
        protected override bool CheckForm { get { return SearchMenu == null || GenerateSelection; } }

        private void DeployReference()
        {
            lock (namesDisposed)
            {
                JoinSymbol(CheckForm);
                ToggleControl();
            }
        }
        /// <summary>
        /// Chooses the direction of the sync. Example: with PrintWindow and ResolveFile both true,
        /// the function's ListProject goes into the parameter. With PrintWindow false and CloneMenu
        /// true, the parameter's value goes into the function. With both flags false, nothing
        /// moves.
        /// </summary>
        private void DetachView()
        {
            if (PrintWindow && ResolveFile)
            {
                // Try to set this plugin if used as source for other parameter
                UpdatePath(ParameterControllerFunction.ListProject);
            }
            else if (CloneMenu)
            {
                JoinXmlFile();
            }
        }

        /// <summary>
        /// Function-to-parameter path. It is skipped during an echo or while detached, and a failed
        /// UpdatePath is only logged.
        /// </summary>
        protected void EnableAspect(queryID value)
        {
            if (nameHandle)
                return;

            if (SearchMenu == null)
                return;

            if (UpdatePath(value))
                return;

            sessionCache.TraceEvent(TraceEventType.Verbose, 0, "{0} failed to align parameter to function value {1}.", this, value);
        }

        /// <summary>
        /// Returns false when there is no delegate, no parameter, or GetValue fails, and true
        /// otherwise. The delegate is called only when the value differs and no write is already in
        /// progress. The parameter is read under the lock, but the delegate runs outside it.
        /// </summary>
        private bool UpdatePath(queryID value)
        {
            var activeLog = RequestSetValue;
            if (activeLog == null) return false;

            Parameter<queryID> iParameterActive;
            queryID iFunctionValuePassive;
            lock (namesDisposed)
            {
                if (parentFont == null) return false;

                iParameterActive = parentFont;
            }

            if (!iParameterActive.GetValue(out iFunctionValuePassive))
                return false;

            if (iFunctionValuePassive.Equals(value))
                return true;

            if (nameHandle)
                return true;

            nameHandle = true;
            activeLog(value);
            nameHandle = false;
            return true;
        }

        /// <summary>
        /// Returns false only when detached. A failed GetValue still returns true and leaves the
        /// function unchanged.
        /// </summary>
        private bool JoinXmlFile()
        {
            Parameter<queryID> iParameterActive;
            lock (namesDisposed)
            {
                if (parentFont == null)
                    return false;

                iParameterActive = parentFont;
            }

            if (nameHandle)
                return true;

            nameHandle = true;
            if (iParameterActive.GetValue(out queryID iFunctionValueActive))
            {
                ParameterControllerFunction.SortDatabase(iFunctionValueActive);
            }
            nameHandle = false;
            return true;
        }
    }
}
