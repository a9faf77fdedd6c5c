/*
 * Requests local-host ownership of a Dante device when its first local controller attaches, and
 * requests release when its last one detaches. BitmapManager hooks the attachment reporter at
 * construction, or later once the provider registers. Both event handlers go through
 * SetOwnershipState, which lets inhibitors veto the change and looks up the device's ownership
 * context. It then sets the local ownership parameter only when its current value is one the
 * caller allows. VectorFactory is an ownership context that answers only LocalHostIsOwner, and
 * NetworkEditor is a console command that lists the supported device classifications.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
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
	/// Automatically sets Dante device ownership.
	/// </summary>
	[SuppressMessage ("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", Justification = "Instance persists for object's lifetime.")]
	[PartCreationPolicy (CreationPolicy.Shared), Export (typeof (IServerBootstrapComponent))]
	internal sealed class BitmapManager : ServerBootstrapComponent
	{
		private readonly ILooksUpOwnershipContext ownershipContextLookup;
		private readonly HashSet<IInhibitsAutomaticLocalOwnership> inhibitors;
		private static readonly TraceSource traceSource = new SeverityTraceSource ("TempestDante.IODevice.Ownership.AutomaticLocalOwnership", SourceLevels.Information);

		[ImportingConstructor]
		[SuppressMessage ("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "ImportMany")]
		private BitmapManager ([ImportMany] IEnumerable<IInhibitsAutomaticLocalOwnership> inhibitors, ILooksUpOwnershipContext ownershipContextLookup)
		{
			// The inhibitors are copied into a set, so an instance imported twice is consulted
			// once. Any single inhibitor that answers true blocks the change.
			this.inhibitors = new HashSet<IInhibitsAutomaticLocalOwnership> (inhibitors);
			this.ownershipContextLookup = ownershipContextLookup;
			// If the attachment reporter already exists it is hooked now. Otherwise
			// OnProviderRegistered waits for the provider, so attaching works whether the provider
			// registers before or after this constructor runs.
			if (ReportsLocalControllerAttachmentProvider.ReportsLocalControllerAttachment != null)
				Attach (ReportsLocalControllerAttachmentProvider.ReportsLocalControllerAttachment);
			else
				ReportsLocalControllerAttachmentProvider.ProviderRegistered += OnProviderRegistered;
		}

		private void OnProviderRegistered (object sender, EventArgs e)
		{
			PriroraAssert.Assert (ReportsLocalControllerAttachmentProvider.ReportsLocalControllerAttachment != null);
			// Unsubscribing first makes this a one-shot handler, so a later registration doesn't
			// attach the controller events a second time.
			ReportsLocalControllerAttachmentProvider.ProviderRegistered -= OnProviderRegistered;
			Attach (ReportsLocalControllerAttachmentProvider.ReportsLocalControllerAttachment);
		}

		private void Attach (IReportsLocalControllerAttachment attachment)
		{
			attachment.AttachingFirstLocalController += OnAttachingFirstLocalController;
			attachment.DetachingLastLocalController += OnDetachingLastLocalController;
		}

		private void SetOwnershipState (Address address, OwnershipState state, params OwnershipState [] applicableStates)
		{
			// The first inhibitor that claims this address and target state wins. It is named only
			// in the verbose trace.
			IInhibitsAutomaticLocalOwnership inhibitor = inhibitors.FirstOrDefault
			(
				candidate => candidate.InhibitsAutomaticOwnership (address, state)
			);
			if (inhibitor != null)
			{
				if (traceSource.Switch.ShouldTrace (TraceEventType.Verbose))
					traceSource.TraceEvent (TraceEventType.Verbose, 0, "Inhibited from setting ownership state of {0} to {1} by {2}.", Describe (address), state, inhibitor);
				return;
			}
			// A device with no ownership context, or with no local ownership parameter, is skipped
			// without a trace.
			IOwnershipContext context = ownershipContextLookup.GetOwnershipContext (address);
			if (context == null)
				return;
			LocalOwnershipStateDeviceParameter parameter = context.LocalOwnershipStateParameter;
			if (parameter == null)
				return;
			// The current value gates the request. TakeOwnership passes None and Released, so a
			// parameter reading Released is set to LocalHost, while one reading LocalHost or any
			// other state is left alone. ReleaseOwnership acts only when the value reads
			// LocalHost.
			if (!applicableStates.Contains (parameter.FormattedValue))
				return;
			traceSource.TraceEvent (TraceEventType.Information, 0, "Automatically setting local ownership state of {0} to {1}.", Describe (address), state);
			// This only requests the new value through the parameter; the outcome isn't awaited or
			// checked here.
			parameter.RequestSet (state);
		}

		private string Describe (Address address)
		{
			// Formats the address through the NetManager singleton with the device-image flag, and
			// is used only for trace text.
			return address.ToDecoratedString (NetManager.Instance, DecoratedStringFlags.UseDeviceImage);
		}

		private void TakeOwnership (Address address)
		{
			SetOwnershipState (address, OwnershipState.LocalHost, OwnershipState.None, OwnershipState.Released);
		}

		private void ReleaseOwnership (Address address)
		{
			SetOwnershipState (address, OwnershipState.None, OwnershipState.LocalHost);
		}

		private void OnAttachingFirstLocalController (object sender, IdEventArgs<Address> e)
		{
			TakeOwnership (e.Id);
		}

		private void OnDetachingLastLocalController (object sender, IdEventArgs<Address> e)
		{
			ReleaseOwnership (e.Id);
		}
	}

	/// <summary>
	/// Ownership context that only answers whether the local host is the owner.
	/// </summary>
	[SuppressMessage ("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
	internal abstract class VectorFactory : IOwnershipContext
	{
		protected VectorFactory () { }
		/// <summary>
		/// This is the only member that subclasses supply; every other IOwnershipContext member
		/// throws.
		/// </summary>
		public abstract bool LocalHostIsOwner { get; }

		/// <summary>
		/// NOT SUPPORTED.
		/// </summary>
		IEnumerable<Domain> IOwnershipContext.SubjectDomains
		{
			// These members are explicit implementations, so they are hidden from the class
			// surface. Reaching them through IOwnershipContext throws NotSupportedException.
			get { throw new NotSupportedException(); }
		}

		/// <summary>
		/// NOT SUPPORTED.
		/// </summary>
		LocalOwnershipStateDeviceParameter IOwnershipContext.LocalOwnershipStateParameter
		{
			get { throw new NotSupportedException(); }
		}

		/// <summary>
		/// NOT SUPPORTED.
		/// </summary>
		IEnumerable<global::PRIRORA.IODevice.Parameter.DeviceParameter> IOwnershipContext.ParametersSubjectToOwnership
		{
			get { throw new NotSupportedException(); }
		}
	}

	/// <summary>
	/// Console command that prints the supported device classifications.
	/// </summary>
	[SuppressMessage ("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
	[Export (typeof (PRIRORA.TempestDante.IODevice.Diagnostics.IDeviceCommand))]
	internal sealed class NetworkEditor : PRIRORA.TempestDante.IODevice.Diagnostics.IDeviceCommand
	{
		public NetworkEditor () : base () { }

		public PRIRORA.CmdInterp.CmdBase BuildCmd ()
		{
			return
				new PRIRORA.CmdInterp.Cmd
				(
					"SUPportedCLaSsifications",
					"Print information about supported dante device classifications.",
					PrintSupportedClassifications
				);
		}

		[SuppressMessage ("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Console command must catch all exceptions.")]
		[SuppressMessage ("Microsoft.Design", "CA1062:Validate arguments of public methods")]
		private void PrintSupportedClassifications (PRIRORA.CmdInterp.UserArgumentValues arguments)
		{
			// Writes one line per supported classification: the key's Name in quotes, then the
			// value's Namespace.
			foreach (var classification in PRIRORA.TempestDante.IODevice.Construction.GlobalDanteDeviceDriversFactory.Instance.SupportedClassifications)
				Console.WriteLine ("\"{0}\" = {1}", classification.Key.Name, classification.Value.Namespace);
		}
	}
}
