/*
 * Presents one set of Dante domain connection settings as child controls of a single container
 * view model. The constructor creates each child once. Load must run afterwards: it names each
 * control under a "DanteDomains." scope, then binds it to a network function with the same
 * prefixed name at index 0. JoinAspect forwards a domain name through the selected-domain control.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using System;
using System.Collections.Generic;

namespace NetworkIOUpdater
{
	public class DanteDomainsSettingsViewModel : ContainerViewModel
	{
		/// <summary>
		/// Each property is assigned only here, so the objects that Load builds and binds are the
		/// same ones the container holds as children.
		/// </summary>
		public DanteDomainsSettingsViewModel()
		{
			AddChildren(
				DdmNameOrIpAddress   = new ValueDisplayStringViewModel(),
				DdmPort              = new ValueDisplayStringViewModel(),
				DomainHandlerState   = new LedAssignerControlViewModel(),
				DomainHandlerStateDescription = new ValueDisplayStringViewModel(),
				UserName             = new ValueDisplayStringViewModel(),
				UserPassword         = new ValueDisplayStringViewModel(),
				AvailableDomains     = new StringListAssignerControlViewModel(),
				SelectedDomain       = new StringAssignerControlViewModel(),
				CurrentDomain        = new StringAssignerControlViewModel(),
				AttemptReconnection  = new LedSwitchAssignerControlViewModel());
		}

		public ValueDisplayStringViewModel DdmNameOrIpAddress { get; }

		public ValueDisplayStringViewModel DdmPort            { get; }

		public LedAssignerControlViewModel DomainHandlerState { get; }

		public ValueDisplayStringViewModel DomainHandlerStateDescription { get; }

		public ValueDisplayStringViewModel UserName           { get; }

		public ValueDisplayStringViewModel UserPassword       { get; }

		public StringListAssignerControlViewModel AvailableDomains { get; }

		public StringAssignerControlViewModel SelectedDomain  { get; }

		public StringAssignerControlViewModel CurrentDomain   { get; }

		public LedSwitchAssignerControlViewModel AttemptReconnection { get; }

		public override void Load()
		{
			base.Load();

			// The scope ends with this using block, so the "DanteDomains." prefix and index 0
			// apply only to the BuildAssignerControls call inside it.
			using (AssignerScope scope = new AssignerScope
			{
				Regularity = AssignerRegularity.PerAssigner,
				Regular = AssignerRegularity.PerAssigner.Min(),
				Index = 0,
				NamePrefix = "DanteDomains."
			})
			{
				// Each key is a control and each value is its property name; with the scope's
				// prefix, DdmPort becomes "DanteDomains.DdmPort". Listing a control twice would
				// make the dictionary initializer throw ArgumentException.
				scope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>{
					{ DdmNameOrIpAddress, nameof(DdmNameOrIpAddress) },
					{ DdmPort, nameof(DdmPort) },
					{ DomainHandlerState, nameof(DomainHandlerState) },
					{ DomainHandlerStateDescription, nameof(DomainHandlerStateDescription) },
					{ UserName, nameof(UserName) },
					{ UserPassword, nameof(UserPassword) },
					{ AvailableDomains, nameof(AvailableDomains) },
					{ SelectedDomain, nameof(SelectedDomain) },
					{ CurrentDomain, nameof(CurrentDomain) },
					{ AttemptReconnection, nameof(AttemptReconnection) },
				});
			}

			// These literal names must stay equal to the scope prefix plus the nameof values
			// above, so each control binds to the function matching the name it was built with.
			foreach (var assignerControl in new Dictionary<AssignerControlViewModel, string>{
					{ DdmNameOrIpAddress, "DanteDomains.DdmNameOrIpAddress" },
					{ DdmPort, "DanteDomains.DdmPort" },
					{ DomainHandlerState, "DanteDomains.DomainHandlerState" },
					{ DomainHandlerStateDescription, "DanteDomains.DomainHandlerStateDescription" },
					{ UserName, "DanteDomains.UserName" },
					{ UserPassword, "DanteDomains.UserPassword" },
					{ AvailableDomains, "DanteDomains.AvailableDomains" },
					{ SelectedDomain, "DanteDomains.SelectedDomain" },
					{ CurrentDomain, "DanteDomains.CurrentDomain" },
					{ AttemptReconnection, "DanteDomains.AttemptReconnection" }
				})
			{
				// Every control is bound at index 0 with the Here location, as one set of
				// connection settings.
				assignerControl.Key.AssignControlToFunction(
						new NetworkFunctionId(
							assignerControl.Value,
							AssignerRegularity.PerAssigner,
							AssignerRegularity.PerAssigner.Min(),
							0,
							AssignerFunctionLocation.Here));
			}
		}

		/// <summary>
		/// Passes the given name unchanged to SelectedDomain.Send, with no check here for null or
		/// empty input.
		/// </summary>
		public void JoinAspect(string nameAvailable)
		{
			SelectedDomain.Send(nameAvailable);
		}
	}
}
