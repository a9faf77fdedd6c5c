/*
 * Turns version lists received as input into firmware update runs and reports the update session
 * back to displays as a progress popup. UpdateAssignerFunction passes each incoming VersionData
 * through VersionDataConverter, which keeps only entries that need an update and belong to a
 * currently valid device, and then hands the result to the Updater. Whenever the Updater replaces
 * its Session, the function subscribes to that session's state and progress events, and every
 * event rebuilds one popup message. VersionDataStore holds per-device version arrays behind a lock
 * and hands out filtered copies.
 */
using DanteFacade.Browsing;
using PRIRORA.AssignerLib;
using PRIRORA.DanteUpdateServer;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;

namespace DanteUpdateServer.Assigner
{
    /// <summary>
    /// CreationPolicy.Shared makes the MEF container supply a single shared instance to every
    /// importer.
    /// </summary>
    [Export(typeof(IInitComponent))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal class UpdateAssignerFunction : AssignerFunction, IInitComponent
    {
        private readonly Updater updater;

        [ImportingConstructor]
        private UpdateAssignerFunction(Updater updater)
            : base(
                CreateFunctionId(),
                DisplayAs.ProgressPopup,
                null,
                InputValidity.BadOnError,
                OutputValidity.BadOnError)
        {
            this.updater = updater;
            // The constructor does not attach to a session that already exists, so progress is
            // only reported after the next SessionChanged.
            this.updater.SessionChanged += OnSessionChanged;
        }

        private static readonly SeverityTraceSource Trace = new SeverityTraceSource(
            "DanteUpdateServer.Assigner.UpdateAssignerFunction",
            SourceLevels.Information);

        private static FunctionId CreateFunctionId()
        {
            return new FunctionId("DanteUpdate");
        }

        /// <summary>
        /// Returns the DescriptionAttribute text for an enum value, so a session error is shown as
        /// readable text rather than as the enum name.
        /// </summary>
        private static string GetDescription<TEnum>(TEnum d)
            where TEnum : struct
        {
            var attributesByEnumValue = AttributeHelpers.GetFromEnumEntries<TEnum, DescriptionAttribute>();
            return attributesByEnumValue[d].Description;
        }

        private void OnSessionChanged(object sender, EventArgs e)
        {
            AttachToSession();
        }

        /// <summary>
        /// A null session returns without sending anything, so displays keep the last popup.
        /// Otherwise both session events are subscribed and the current state is pushed at once, so
        /// the popup shows up before the first change arrives.
        /// </summary>
        private void AttachToSession()
        {
            Session session = updater.Session;

            if (session == null) { return; }

            session.StateChanged += OnSessionStateChanged;
            session.ProgressChanged += OnSessionProgressChanged;

            UpdateProgress(session);
        }

        private void OnSessionStateChanged(object sender, EventArgs e)
        {
            UpdateProgress((Session)sender);
        }

        private void OnSessionProgressChanged(object sender, EventArgs e)
        {
            UpdateProgress((Session)sender);
        }

        /// <summary>
        /// Example: for device "Amp1" in state Programming with counter 2 of 3 programmable
        /// targets, the text is "Amp1 Programming (2 of 3)."; with a single target it is "Amp1
        /// Programming.". On Failure the error description replaces the counter, and abort is
        /// forced off whatever CanAbort says.
        /// </summary>
        private void UpdateProgress(Session session)
        {
            var allowAbort = session.CanAbort;

            string progressText;

            if (session.State == State.Failure)
            {
                progressText = string.Format(
                    "{0} {1}: {2}",
                    session.TargetDeviceName,
                    session.State,
                    GetDescription(session.Error));

                allowAbort = false;
            }
            else
            {
                progressText = session.ProgrammableTargetCount > 1
                    ? $"{session.TargetDeviceName} {session.State} ({session.ProgrammedTargetCounter} of"
                      + $" {session.ProgrammableTargetCount})"
                    : $"{session.TargetDeviceName} {session.State}";
            }

            // A period is appended only when the text doesn't already end with one, so a
            // description that ends in "." isn't doubled.
            if (progressText.Last() != '.')
            {
                progressText += ".";
            }

            SendToDisplays(new ProgressPopupValueEventArgs(allowAbort, progressText, session.ProgressPercentage));
        }

        /// <summary>
        /// Event types other than version lists are ignored. Each entry is converted as
        /// user-requested, and WhereNotNull drops entries the converter rejected. Each remaining
        /// update is logged and started in list order.
        /// </summary>
        protected override void Input(ValueEventArgs e)
        {
            var versionsEvent = e as VersionListValueEventArgs;

            if (versionsEvent == null) { return; }

            foreach (RunUpdateParams runUpdateParams in versionsEvent.Versions.Select(versionData => VersionDataConverter.ToRunUpdateParams(versionData, true))
                .WhereNotNull())
            {
                Trace.TraceEvent(
                    TraceEventType.Information,
                    0,
                    "User requested {0} via assigner function {1}.",
                    runUpdateParams,
                    Id);

                updater.RunUpdate(runUpdateParams);
            }
        }
    }

    internal class VersionDataStore
    {
        /// <summary>
        /// Every read and write of this dictionary takes a lock on the dictionary itself.
        /// </summary>
        private readonly Dictionary<Device, VersionData[]> versionsByDevice = new Dictionary<Device, VersionData[]>();

        public VersionDataStore()
        {
        }

        /// <summary>
        /// Returns a new dictionary on each call, without entries whose array is null, so callers
        /// can enumerate it outside the lock.
        /// </summary>
        public Dictionary<Device, VersionData[]> VersionsByDevice
        {
            get
            {
                lock (versionsByDevice)
                {
                    return versionsByDevice
                        .Where(entry => entry.Value != null)
                        .ToDictionary(entry => entry.Key, entry => entry.Value);
                }
            }
        }

        /// <summary>
        /// Makes the store match the new map. Keys missing from it are removed, then every entry is
        /// added or overwritten. Example: a store holding {A, B} updated with {B, C} drops A,
        /// replaces B and adds C.
        /// </summary>
        public void Update(Dictionary<Device, VersionData[]> newVersionsByDevice)
        {
            lock (versionsByDevice)
            {
                // ToArray copies the keys first, because removing from a Dictionary while
                // enumerating its keys throws.
                foreach (var device in versionsByDevice.Keys.Where(key => !newVersionsByDevice.ContainsKey(key)).ToArray())
                {
                    versionsByDevice.Remove(device);
                }

                foreach (KeyValuePair<Device, VersionData[]> versions in newVersionsByDevice)
                {
                    versionsByDevice[versions.Key] = versions.Value;
                }
            }
        }

        public void Clear()
        {
            lock (versionsByDevice) { versionsByDevice.Clear(); }
        }
    }

    internal static class VersionDataConverter
    {
        private static readonly TraceSource Trace = new SeverityTraceSource("VersionDataConverter");

        /// <summary>
        /// Returns null, after logging, when no update is required or no valid device matches the
        /// connector. Otherwise only the device name is passed on, with the userRequested flag.
        /// </summary>
        public static RunUpdateParams ToRunUpdateParams(VersionData versionData, bool userRequested = false)
        {
            int deviceId = VersionDataFactory.GetConnector(versionData);

            if (!versionData.UpdateRequired)
            {
                Trace.TraceEvent(
                    TraceEventType.Warning,
                    0,
                    "Failed to specify update: current version matches expected version.");
                return null;
            }

            // The connector is compared with NetworkNodeId, which is the value VersionsAggregator
            // passes as the connector when it builds the data. The first matching device wins.
            Device deviceById = Device.GetAllValidDevices().FirstOrDefault(
                device => device.NetworkNodeId == deviceId);

            if (deviceById == null)
            {
                Trace.TraceEvent(
                    TraceEventType.Error,
                    0,
                    "Failed to specify update: no such device known to browsing.");
                return null;
            }

            return new RunUpdateParams(deviceById.Name, null, null, userRequested);
        }
    }
}
