/*
 * Connects the updater to the assigner display system in both directions. Input carrying version
 * rows becomes update requests, and each update session's state and progress go back to displays
 * as progress popups. The constructor subscribes to the updater's session changes. Every new
 * session gets state and progress handlers, and every event from it rebuilds one status line.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using DanteUpdateServer;
using PRIRORA.AssignerLib;
using PRIRORA.DanteSerialUpdate;
using PRIRORA.DanteUpdateServer;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using Error = PRIRORA.DanteSerialUpdate.Error;
using State = PRIRORA.DanteUpdateServer.State;

namespace DanteUpdateServer.Assigner
{
    [Export( typeof ( IInitComponent ) )]
    [PartCreationPolicy( CreationPolicy.Shared )]
    internal class UpdateAssignerFunction : AssignerFunction, IInitComponent
    {
        static private readonly SeverityTraceSource traceSource =
            new SeverityTraceSource( "DanteUpdateServer.Assigner.UpdateAssignerFunction", SourceLevels.Information );
        private readonly Updater updater;

        /// <summary>
        /// MEF supplies the Updater; the base receives DisplayAsUpdateProgress and InputValid, so
        /// this function both shows progress and accepts input.
        /// </summary>
        [ImportingConstructor]
        private UpdateAssignerFunction( Updater updater )
            : base( CreateFunctionId(), DisplayAs.DisplayAsUpdateProgress,
                   null, InputValidity.InputValid, OutputValidity.OutputValid, DisplayUnits.DisplayUnitsUnknown, LedColourType.NotSet, true )
        {
            this.updater = updater;
            this.updater.SessionChanged +=
                SessionChanged;
        }

        static private FunctionId CreateFunctionId()
        {
            return new FunctionId( "DanteUpdate", AssignerRegularity.PerAssigner, 0, 0 );
        }

        static private string GetDescription<TEnum>( TEnum d ) where TEnum : struct
        {
            // Maps each member of the enum to its Description attribute, then the given value is
            // looked up to get human-readable text such as an error explanation.
            var dictionary = AttributeHelpers.GetFromEnumEntries<TEnum, DescriptionAttribute>();

            return dictionary[ d ].Description;
        }

        private void SessionChanged( object sender, EventArgs e )
        {
            SubscribeToSession();
        }

        private void SubscribeToSession()
        {
            var session = updater.Session;
            // Before any session exists there is nothing to subscribe to, so the call returns
            // quietly.
            if ( session == null )
            {
                return;
            }

            session.StateChanged += OnSessionStateChanged;
            session.ProgressChanged +=
                OnSessionProgressChanged;

            // Reports at once so displays show the new session's current state without waiting for
            // its first event.
            ReportSessionStatus( session ); 
        }

        private void OnSessionStateChanged( object sender, EventArgs e )
        {
            ReportSessionStatus( (Session) sender );
        }

        private void OnSessionProgressChanged( object sender, EventArgs e )
        {
            ReportSessionStatus( (Session) sender );
        }

        /// <summary>
        /// Builds the popup text from the session's target name and state, and sends it with the
        /// abort flag and the percentage.
        /// </summary>
        private void ReportSessionStatus( Session session )
        {
            var canBeAborted = session.CanAbort;
            string statusString;

            switch ( session.State )
            {
                case State.Error:
                    statusString = string.Format( "{0} {1}: {2}", session.TargetDeviceName, session.State, GetDescription<Error>( session.Error ) );
                    // A session in the Error state is shown as not abortable, whatever CanAbort
                    // says.
                    canBeAborted = false;
                    break;

                default:
                    // The counter is shown only when more than one target can be programmed; with
                    // counter 2 and count 3 the text ends "(2 of 3)".
                    statusString = session.ProgrammableTargetCount > 1
                                       ? string.Format( "{0} {1} ({2} of {3})",
                                                    session.TargetDeviceName,
                                                    session.State,
                                                    session.ProgrammedTargetCounter,
                                                    session.ProgrammableTargetCount )
                                       : string.Format( "{0} {1}", session.TargetDeviceName, session.State );
                    break;
            }

            // Adds a full stop only if one is missing; both formats contain a space, so the string
            // is never empty when Last() runs.
            if ( statusString.Last() != '.' )
            {
                statusString += ".";
            }

            SendToDisplays( new ProgressPopupValueEventArgs( canBeAborted, statusString,
                session.ProgressPercentage ) );
        }

        protected override void Input( ValueEventArgs e )
        {
            // Values of any other type are ignored.
            var updateMessage = e as VersionListValueEventArgs;
            if ( updateMessage == null )
            {
                return;
            }

            // Each row is converted with force set to true; rows needing no update or naming an
            // unknown device convert to null and are filtered out.
            foreach ( var target in updateMessage.Versions.Select( versionData =>
                VersionDataConverter.ToRunUpdateParams( versionData, true ) ).WhereNotNull() )
            {
                traceSource.TraceEvent( TraceEventType.Information, 0, "User requested {0} via assigner function {1}.",
                                    target, Id );

                // Each converted row starts its own RunUpdate call, in list order.
                updater.RunUpdate( target );
            }
        }
    }
}
