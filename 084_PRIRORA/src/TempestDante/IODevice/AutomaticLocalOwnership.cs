/*
 * Takes local ownership of an address when its first local controller attaches, and releases it
 * when the last one detaches. Each event goes through SetOwnershipState. That method consults the
 * imported inhibitors, then looks up the address's ownership context and its local ownership state
 * parameter. It requests a set only when the current value is one of the allowed starting states.
 * Subscription to attachment events waits until the attachment provider is registered.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;

using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.Severity;
using PRIRORA.TempestDante.IODevice.Ownership;
using PRIRORA.TempestDante.IODevice.Ownership.Control;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform.Composition;

namespace TempestDante.IODevice
{
    /// <summary>
    /// Exported as a shared part, so the composition container creates one instance for all
    /// importers.
    /// </summary>
    [Export(typeof(IServerBootstrapComponent))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class AutomaticLocalOwnership : ServerBootstrapComponent
    {
        private static readonly TraceSource Log = new SeverityTraceSource("TempestDante.IODevice.Ownership.AutomaticLocalOwnership", SourceLevels.Information);
        private readonly ILooksUpOwnershipContext ownershipContextLookup;
        private readonly HashSet<IInhibitsAutomaticLocalOwnership> inhibitors;

        [ImportingConstructor]
        private AutomaticLocalOwnership([ImportMany] IEnumerable<IInhibitsAutomaticLocalOwnership> inhibitors,
            ILooksUpOwnershipContext ownershipContextLookup)
        {
            // Copied into a set, so duplicate inhibitor instances are checked only once.
            this.inhibitors =
                new HashSet<IInhibitsAutomaticLocalOwnership>(inhibitors);
            this.ownershipContextLookup = ownershipContextLookup;

            // The provider may register after this component is composed. In that case
            // subscription is deferred to HandleProviderRegistered.
            if (ReportsLocalControllerAttachmentProvider.ReportsLocalControllerAttachment == null)
            {
                ReportsLocalControllerAttachmentProvider.ProviderRegistered += HandleProviderRegistered;
                return;
            }

            Subscribe(ReportsLocalControllerAttachmentProvider.ReportsLocalControllerAttachment);
        }

        private void HandleProviderRegistered(object sender, EventArgs e)
        {
            PriroraAssert.Assert(ReportsLocalControllerAttachmentProvider.ReportsLocalControllerAttachment != null);
            // Unhooks itself first, so a later registration event cannot subscribe the handlers a
            // second time.
            ReportsLocalControllerAttachmentProvider.ProviderRegistered -= HandleProviderRegistered;
            Subscribe(ReportsLocalControllerAttachmentProvider.ReportsLocalControllerAttachment);
        }

        private void Subscribe(IReportsLocalControllerAttachment attachment)
        {
            attachment.AttachingFirstLocalController += HandleAttachingFirstLocalController;
            attachment.DetachingLastLocalController += HandleDetachingLastLocalController;
        }

        private void SetOwnershipState(Address address, PRIRORA.WelveZo.Ownership.OwnershipState state,
            params PRIRORA.WelveZo.Ownership.OwnershipState[] fromStates)
        {
            // Any single inhibitor returning true vetoes the change, and with no inhibitors the
            // check passes. Set order is unspecified, so which vetoing inhibitor gets logged is
            // not fixed.
            IInhibitsAutomaticLocalOwnership inhibitor =
                inhibitors.FirstOrDefault(i => i.InhibitsAutomaticOwnership(address, state));
            if (inhibitor != null)
            {
                // The guard skips building the quoted address string when verbose tracing is off.
                if (Log.Switch.ShouldTrace(TraceEventType.Verbose))
                {
                    Log.TraceEvent(TraceEventType.Verbose, 0,
                        "Inhibited from setting ownership state of {0} to {1} by {2}.", Quote(address), state, inhibitor);
                }

                return;
            }

            IOwnershipContext ownershipContext = ownershipContextLookup.GetOwnershipContext(address);
            // Addresses with no registered context, or with no state parameter, are ignored
            // without any trace.
            if (ownershipContext == null)
            {
                return;
            }

            LocalOwnershipStateDeviceParameter stateParameter = ownershipContext.LocalOwnershipStateParameter;
            if (stateParameter == null)
            {
                return;
            }

            // Only a transition from one of fromStates is requested. For example, taking ownership
            // from NotOwned proceeds, while a current LocalHostIsOwner value leaves the parameter
            // untouched.
            if (!fromStates.Contains(stateParameter.FormattedValue))
            {
                return;
            }

            Log.TraceEvent(TraceEventType.Verbose, 0,
                "Automatically setting local ownership state of {0} to {1}.", Quote(address), state);
            stateParameter.RequestSet(state);
        }

        private string Quote(Address address)
        {
            return address.ToDecoratedString(DecoratedStringFlags.WrapFullQuotes);
        }

        private void TakeOwnership(Address address)
        {
            // Taking ownership is allowed from NotOwned or UnknownOwner. Any other current state,
            // such as LocalHostIsOwner, is left alone by SetOwnershipState.
            List<OwnershipState> fromStates = new List<OwnershipState>{OwnershipState.NotOwned, OwnershipState.UnknownOwner};

            SetOwnershipState(address, OwnershipState.LocalHostIsOwner, fromStates.ToArray());
        }

        private void ReleaseOwnership(Address address)
        {
            // Release acts only when the local host is recorded as owner, so a detach never
            // overwrites any other state.
            SetOwnershipState(address, OwnershipState.NotOwned, OwnershipState.LocalHostIsOwner);
        }

        private void HandleAttachingFirstLocalController(object sender, IdEventArgs<Address> e)
        {
            TakeOwnership(e.Id);
        }

        private void HandleDetachingLastLocalController(object sender, IdEventArgs<Address> e)
        {
            ReleaseOwnership(e.Id);
        }
    }
}
