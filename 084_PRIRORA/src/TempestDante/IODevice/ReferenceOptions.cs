/*
 * Changes a device address's local ownership state automatically when local controllers attach or
 * detach. MEF supplies every inhibitor and an ownership-context lookup. The constructor subscribes
 * to the controller-attachment reporter straight away, or waits for the provider's registration
 * event if no reporter exists yet. Attaching the first local controller requests Available, and
 * detaching the last requests Unknown. Either request goes ahead only when no inhibitor objects,
 * the address has an ownership context with a state parameter, and that parameter currently holds
 * one of the allowed prior states.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using IODevice.Parameter;
using SolraLor;
using SolraLor.Domains;
using SolraLor.Parameters;
using NetworkTypes;
using TempestDante.IODevice.Ownership;
using TempestDante.IODevice.Ownership.Control;
using WelveZo.Ownership;
using UtilsLib;
using UtilsLib.Composition;
using Severity;

#pragma warning disable CS1591

namespace TempestDante.IODevice
{
    [Export(typeof (IServerBootstrapComponent))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    sealed internal class ReferenceOptions
        : ServerBootstrapComponent
    {
        private readonly ILooksUpOwnershipContext ownershipContextLookup;
        /// <summary>
        /// The set drops duplicate inhibitor instances. Its iteration order is not defined, so when
        /// several inhibitors object, the trace may name any one of them.
        /// </summary>
        private readonly HashSet<IInhibitsAutomaticLocalOwnership> inhibitors;


        [ImportingConstructor]
        private ReferenceOptions(
            [ImportMany] IEnumerable<IInhibitsAutomaticLocalOwnership> inhibitors,
            ILooksUpOwnershipContext ownershipContextLookup)
        {
            this.inhibitors = new HashSet<IInhibitsAutomaticLocalOwnership>(inhibitors);

            this.ownershipContextLookup = ownershipContextLookup;

            // Either branch leaves exactly one pair of attachment handlers, whether the provider
            // registered before or after this part was composed.
            if (ReportsLocalControllerAttachmentProvider.ReportsLocalControllerAttachment == null)
                ReportsLocalControllerAttachmentProvider.ProviderRegistered += OnProviderRegistered;
            else
                SubscribeToControllerAttachment(ReportsLocalControllerAttachmentProvider.ReportsLocalControllerAttachment);
        }


        private static readonly TraceSource trace =
            new SeverityTraceSource(
                "TempestDante.IODevice.Ownership.AutomaticLocalOwnership",
                SourceLevels.Information);


        private void OnProviderRegistered(object sender, EventArgs args)
        {
            PriroraAssert.Assert(ReportsLocalControllerAttachmentProvider.ReportsLocalControllerAttachment != null);

            // The handler unhooks itself before subscribing, so a later registration event cannot
            // attach the controller handlers a second time.
            ReportsLocalControllerAttachmentProvider.ProviderRegistered -= OnProviderRegistered;

            SubscribeToControllerAttachment(ReportsLocalControllerAttachmentProvider.ReportsLocalControllerAttachment);
        }

        private void SubscribeToControllerAttachment(IReportsLocalControllerAttachment attachment)
        {
            attachment.AttachingFirstLocalController += OnAttachingFirstLocalController;
            attachment.DetachingLastLocalController += OnDetachingLastLocalController;
        }

        /// <summary>
        /// currentStates lists the only values from which the change is made, so the method never
        /// overwrites any other state. State holds the requested target.
        /// </summary>
        private void SetLocalOwnershipState(Address address,
                                 OwnershipState state,
                                 params OwnershipState[] currentStates)
        {
             var inhibitor =
                 inhibitors.FirstOrDefault(
                    inh => inh.InhibitsAutomaticOwnership(address, state));

            if (inhibitor != null)
            {
                // The check skips building the address description when verbose tracing is off.
                if (trace.Switch.ShouldTrace(TraceEventType.Verbose))
                {
                    trace
                        .TraceEvent(TraceEventType.Verbose, 
                            0, 
                            "Inhibited from setting ownership state of {0} to {1} by {2}.",
                            Describe(address),
                            state,
                            inhibitor);
                }

                return;
            }

            var ioa = ownershipContextLookup.GetOwnershipContext(address);

            // An address with no ownership context, or one without a state parameter, is ignored
            // without tracing.
            if (ioa == null)
                return;

            var ioaParameter = ioa.LocalOwnershipStateParameter;

            if (ioaParameter == null)
                return;

            // If the current value is not one of the allowed prior states, nothing is requested.
            // For example, SetAvailable leaves an address that is already Available unchanged.
            if (!currentStates.Contains(ioaParameter.FormattedValue))
                return;

            trace
                .TraceEvent(TraceEventType.Information,
                            0,
                            "Automatically setting local ownership state of {0} to {1}.",
                            Describe(address),
                            state);

            // This only requests the new value. Whether and when it takes effect is up to the
            // parameter.
            ioaParameter.RequestSet(state);
        }

        private string Describe(Address address)
        {
            return address.ToDecoratedString(NetManager.Instance, DecoratedStringFlags.IncludeUnitNumberForDevice);
        }

        private void SetAvailable(Address address)
        {
            // The change to Available is made only from Unknown or Busy.
            SetLocalOwnershipState(address, OwnershipState.Available, OwnershipState.Unknown, OwnershipState.Busy);
        }

        private void ResetToUnknown(Address address)
        {
            // Only Available is reset, so an address that is Busy when its last controller
            // detaches stays Busy.
            SetLocalOwnershipState(address, OwnershipState.Unknown, OwnershipState.Available);
        }

        private void OnAttachingFirstLocalController(object sender, IdEventArgs<Address> args)
        {
            SetAvailable(args.Id);
        }

        private void OnDetachingLastLocalController(object sender, IdEventArgs<Address> args)
        {
            ResetToUnknown(args.Id);
        }
    }
}
