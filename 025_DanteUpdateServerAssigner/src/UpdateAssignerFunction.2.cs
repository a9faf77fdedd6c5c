/*
 * Turns version-list inputs into firmware update requests and shows the running update on displays
 * as a progress popup. Input converts each VersionData to RunUpdateParams and passes it to the
 * shared Updater. Each new session reported by SessionChanged gets state and progress handlers,
 * and every such event redraws the popup through ShowProgress.
 */
using System.ComponentModel.Composition;
using global::System;
using global::System.ComponentModel;
using global::System.Diagnostics;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.UtilsLib;
using PRIRORA.SerialUpdate;
using PRIRORA.NetworkTypes;
using PRIRORA.DanteUpdateServer;
using PRIRORA.Severity;

namespace DanteUpdateServer.Assigner
{
    /// <summary>
    /// Assigner Function to affect updates on Dante devices.
    /// </summary>
    [Export(typeof(IInitComponent))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal class UpdateAssignerFunction : AssignerFunction, IInitComponent
    {
        private readonly Updater updater;
        private static readonly SeverityTraceSource log = new SeverityTraceSource
            ("DanteUpdateServer.Assigner.UpdateAssignerFunction", SourceLevels.Information);
        [ImportingConstructor]
        private UpdateAssignerFunction(Updater updater)
            : base(CreateFunctionId(), DisplayAs.RemotePanels, null, InputValidity.ControlValueOnly,
            OutputValidity.ControlValueOnly, DisplayUnits.None, LedColourType.RedAmber,
            true)
        {
            this.updater = updater;
            // A session already present when this constructor runs is not attached until
            // SessionChanged next fires.
            this.updater.SessionChanged += OnSessionChanged;
        }
        private static FunctionId CreateFunctionId()
        {
            return new FunctionId("DanteUpdate", AssignerRegularity.High);
        }

        private static string GetDescription<TEnum>(TEnum value) where TEnum : struct
        {
            // Reads the DescriptionAttribute text of the enum entry matching value, which turns a
            // session error code into readable text.
            return AttributeHelpers.GetFromEnumEntries<TEnum,
                DescriptionAttribute>()[value].Description;
        }

        private void OnSessionChanged(object sender, EventArgs args)
        {
            AttachSession();
        }

        private void AttachSession()
        {
            Session session = updater.Session;
            if (session == null)
                return;
            // Both events feed ShowProgress, and the call below shows the new session's state
            // without waiting for its first event.
            session.StateChanged += OnSessionStateChanged;
            session.ProgressChanged += OnSessionProgressChanged;
            ShowProgress(session);
        }

        private void OnSessionStateChanged(object sender, EventArgs args)
        {
            Session session = (Session)sender;
            ShowProgress(session);
        }

        private void OnSessionProgressChanged(object sender, EventArgs args)
        {
            Session session = (Session)sender;
            ShowProgress(session);
        }

        private void ShowProgress(Session session)
        {
            bool canAbort = session.CanAbort;
            string message;
            if (session.State == State.Error)
            {
                // The error branch forces abort off, giving for example "Name Error: <description
                // of the error>."
                message = string.Format("{0} {1}: {2}", session.TargetDeviceName,
                    session.State, GetDescription(session.Error));
                canAbort = false;
            }
            else if (session.ProgrammableTargetCount > 1)
            {
                // Counts appear only when more than one target is programmable, for example "Name
                // State (2 of 3)."
                message = string.Format("{0} {1} ({2} of {3})",
                    session.TargetDeviceName, session.State,
                    session.ProgrammedTargetCounter, session.ProgrammableTargetCount);
            }
            else
            {
                message = string.Format("{0} {1}",
                    session.TargetDeviceName, session.State);
            }
            // Makes the text end with a period without doubling one that an error description
            // already ends with.
            if (message.Last() != '.')
                message += ".";
            SendToDisplays(new ProgressPopupValueEventArgs(canAbort, message,
                session.ProgressPercentage));
        }

        protected override void Input(ValueEventArgs e)
        {
            VersionListValueEventArgs versionList = e as VersionListValueEventArgs;
            if (versionList == null)
                return;
            // Versions that need no update, or whose device is not found, come back null from the
            // factory and are dropped, so only resolvable requests reach the updater, each marked
            // as user requested.
            foreach (RunUpdateParams updateParams in versionList.Versions
                .Select(version => UpdateParamsFactory.CreateRunUpdateParams(version, true))
                .WhereNotNull())
            {
                log.TraceEvent(TraceEventType.Information, 0,
                    "User requested {0} via assigner function {1}.", updateParams, Id);
                updater.RunUpdate(updateParams);
            }
        }
    }
}
