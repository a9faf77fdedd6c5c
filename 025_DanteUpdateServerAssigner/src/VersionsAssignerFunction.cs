/*
 * Publishes the aggregated version list to displays. It sends the current list once during
 * construction and again each time the aggregator reports a change. Input is marked invalid and
 * ignored.
 */
using System;
using System.ComponentModel.Composition;
using PRIRORA.DanteDotNet.Browsing;
using DanteFacade.Browsing;
using PRIRORA.AssignerLib;
using PRIRORA.DanteSerialUpdate;
using PRIRORA.DanteUpdateServer;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace DanteUpdateServer.Assigner
{
    [PartCreationPolicy( CreationPolicy.Shared )]
    [Export( typeof ( IInitComponent ) )]
    sealed internal class VersionsAssignerFunction : AssignerFunction, IInitComponent
    {
        [ImportingConstructor]
        private VersionsAssignerFunction( [Import( RequiredCreationPolicy = CreationPolicy.Shared )] VersionsAggregator aggregator )
            : base( CreateFunctionId(), DisplayAs.DisplayAsVersionData,
                   null, InputValidity.InputInvalid, OutputValidity.OutputValid, DisplayUnits.DisplayUnitsUnknown, LedColourType.NotSet, true )
        {
            aggregator.VersionsChanged +=
                OnVersionsChanged;
            // Sends straight away so displays get the current list without waiting for the first
            // change.
            SendVersions( aggregator.Versions );
        }

        static private FunctionId CreateFunctionId()
        {
            return new FunctionId( "DanteVersions", AssignerRegularity.PerAssigner, 0, 0 );
        }

        private void OnVersionsChanged( object sender, EventArgs e )
        {
            // Versions have changed since last notification, update our displays with new
            // versions.
            var versionAggregator = sender as VersionsAggregator;
            // Reads the whole flattened list again rather than a difference, so each send fully
            // replaces what displays show.
            var versions = versionAggregator.Versions;

            SendVersions( versions );
        }

        /// <summary>
        /// Wraps the list in the same VersionListValueEventArgs type that the update assigner
        /// function accepts as input.
        /// </summary>
        private void SendVersions( VersionData[] versions )
        {
            // Broadcast the VersionData objects to all attached displays.
            SendToDisplays( new VersionListValueEventArgs( versions ) );
        }

        protected override void Input( ValueEventArgs e )
        {
            // Do nothing
        }
    }
}
