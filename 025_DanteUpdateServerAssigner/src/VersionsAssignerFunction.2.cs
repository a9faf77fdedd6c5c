/*
 * Publishes the aggregator's available versions to displays as a VersionListValueEventArgs,
 * sending the current list at construction and again on every VersionsChanged.
 */
using System.ComponentModel.Composition;
using global::System;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.DanteUpdateServer;

namespace DanteUpdateServer.Assigner
{
    /// <summary>
    /// Assigner Function that displays available update options.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(IInitComponent))]
    internal sealed class VersionsAssignerFunction : AssignerFunction, IInitComponent
    {
        [ImportingConstructor]
        private VersionsAssignerFunction([Import(RequiredCreationPolicy = CreationPolicy.Shared)]
            VersionsAggregator aggregator) : base(CreateFunctionId(), DisplayAs.MultiValueBar, null,
            InputValidity.Both, OutputValidity.ControlValueOnly, DisplayUnits.None,
            LedColourType.RedAmber, true)
        {
            aggregator.VersionsChanged += OnVersionsChanged;
            // Sends the list at once so displays are populated before the first change event.
            ShowVersions(aggregator.AvailableVersions);
        }
        private static FunctionId CreateFunctionId()
        {
            return new FunctionId("DanteVersions", AssignerRegularity.High);
        }

        private void OnVersionsChanged(object sender, EventArgs args)
        {
            VersionsAggregator aggregator = sender as VersionsAggregator;

            ShowVersions(aggregator.AvailableVersions);
        }

        private void ShowVersions(VersionData[] versions)
        {
            // This event type is what UpdateAssignerFunction.Input converts into update requests.
            SendToDisplays(new VersionListValueEventArgs(versions));
        }

        /// <summary>
        /// Inputs sent to this function are ignored; it only produces output.
        /// </summary>
        protected override void Input(ValueEventArgs e)
        {
        }
    }
}
