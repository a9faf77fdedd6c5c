using System;
using System.Collections.Generic;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.UtilsLib;

namespace PRIRORA.WelveZo.Device.Diagnostics
{
	/// <summary>
	/// A utility for printing IxsaRioComponent information.
	/// </summary>
	public static class DeviceComponentsPrinter
	{
		#region MEMBERS -----------------------------------------------------

		/// <summary>
		/// An IxsaRioComponent collection tabulation provider.
		/// </summary>
		private static readonly Tabulator<IxsaRioComponent> ComponentsTabulator = new Tabulator<IxsaRioComponent>(
			new[]
			{
				new ColumnDefinition<IxsaRioComponent>("ch", GetChannel),
				new ColumnDefinition<IxsaRioComponent>("param id", c => c.Id.ParameterId.ToString()),
				new ColumnDefinition<IxsaRioComponent>("rx state", GetReceivedState)
			},
			new[]
			{
				new ColumnDefinition<IxsaRioComponent>("req state", GetRequestedState),
				new ColumnDefinition<IxsaRioComponent>("sync'd", c => c.StateIsSynchronised.ToYNString()),
				new ColumnDefinition<IxsaRioComponent>("pending", c => c.HasOfflineRequestedState.ToYNString()),
				new ColumnDefinition<IxsaRioComponent>("est.", GetEstablished),
				new ColumnDefinition<IxsaRioComponent>("rx err", GetReceivedError),
				new ColumnDefinition<IxsaRioComponent>("rx time", c => c.LastReceiveTime),
				new ColumnDefinition<IxsaRioComponent>("c'tract", GetContractState),
				new ColumnDefinition<IxsaRioComponent>("add", c => GetActionVersion(c, h => h.AdditionAction)),
				new ColumnDefinition<IxsaRioComponent>("dep", c => GetActionVersion(c, h => h.DeprecationAction))
			});

		/// <summary>
		/// Column 1 providing function: ChannelIndex
		/// </summary>
		/// <param name="component">Respective ConMon device component.</param>
		/// <returns>Channel number of the given ConMon device component.</returns>
		private static Object GetChannel(IxsaRioComponent component)
		{
			// Subscription parameters reuse the channel as an event id, so that column shows an
			// event description instead of a number.
			var id = component.Id;
			var parameterId = id.ParameterId;
			if (parameterId == ParameterId.EventCount)
			{
				return ((EventId) id.Channel).ToDescription();
			}
			if (parameterId.IsDereferencedByChannel())
			{
				return id.Channel;
			}
			// Ownership-domain parameters show the domain, with ".channel" added only for indexed
			// domains, for example "D.3".
			if (parameterId.IsDereferencedByOwnershipDomain())
			{
				DomainId domainId = id.OwnershipDomainId;
				var text = domainId.ToString();
				if (domainId.IsIndexed())
				{
					text += "." + id.Channel;
				}
				return text;
			}
			// Parameters keyed neither by channel nor by domain leave the channel column empty.
			return null;
		}

		/// <summary>
		/// Generic function for the addition and deprecation version columns.
		/// </summary>
		/// <param name="component">IxsaRioComponent instance.</param>
		/// <param name="selectAction">Selects the particular versioned action of the IxsaRioComponent instance.</param>
		/// <returns>Version member of the given IxsaRioComponent instance or null.</returns>
		private static Object GetActionVersion(IxsaRioComponent component, Func<VersionedActionHistory, ISpecifiesVersionedAction> selectAction)
		{
			// A null action means that version was never recorded, so the column stays empty.
			var action = selectAction(component.VersionedActionHistory);
			if (action == null)
			{
				return null;
			}

			return action.Version;
		}

		/// <summary>
		/// Column 3 providing function.
		/// </summary>
		/// <param name="component">IxsaRioComponent instnace.</param>
		/// <returns>Last received data state of the given IxsaRioComponent instance or corresponding null-like placeholder.</returns>
		private static Object GetReceivedState(IxsaRioComponent component)
		{
			// Components outside bulk-status validation have no received state to show.
			if (!component.IsValidatedByBulkStatus)
			{
				return "n/a";
			}

			var data = component.LastReceivedData;
			if (data != null)
			{
				return data.State;
			}

			// No data yet: blank when the component is outside the contract, "!" when it should
			// have been received.
			if (!component.IsContractuallyValid)
			{
				return String.Empty;
			}
			return "!";
		}

		/// <summary>
		/// Column 8 providing function.
		/// </summary>
		/// <param name="component">IxsaRioComponent instance.</param>
		/// <returns>Last received data response error code of the given IxsaRioComponent instance or corresponding null-like placeholder.</returns>
		private static Object GetReceivedError(IxsaRioComponent component)
		{
			// Unlike the state columns, this one stays blank rather than "n/a" for components
			// outside bulk status or the contract.
			if (!component.IsValidatedByBulkStatus)
			{
				return null;
			}
			if (!component.IsContractuallyValid)
			{
				return null;
			}

			var data = component.LastReceivedData;
			// Valid and expected but nothing received yet is flagged with "!".
			if (data == null)
			{
				return "!";
			}

			var resultCode = data.ResultCode;
			// A result of None counts as no error and prints blank.
			if (resultCode == ResultCode.Ok)
			{
				return null;
			}

			return resultCode;
		}

		/// <summary>
		/// Column 4 providing function.
		/// </summary>
		/// <param name="component">IxsaRioComponent instance.</param>
		/// <returns>Last requested state of the given IxsaRioComponent instance or corresponding null-like placeholder.</returns>
		private static Object GetRequestedState(IxsaRioComponent component)
		{
			if (!component.IsValidatedByBulkStatus)
			{
				return "n/a";
			}
			return component.LastRequestedState;
		}

		/// <summary>
		/// Column 7 providing function.
		/// </summary>
		/// <param name="component">IxsaRioComponent instance.</param>
		/// <returns>Whether data has been received for the given IxsaRioComponent instance or corresponding null-like placeholder.</returns>
		private static Object GetEstablished(IxsaRioComponent component)
		{
			if (!component.IsValidatedByBulkStatus)
			{
				return "n/a";
			}
			return (component.LastReceivedData != null).ToYNString();
		}

		/// <summary>
		/// Column 10 providing function.
		/// </summary>
		/// <param name="component">IxsaRioComponent instance.</param>
		/// <returns>Whether the given IxsaRioComponent instance is contractually valid, marked when added with no applied state.</returns>
		private static Object GetContractState(IxsaRioComponent component)
		{
			var text = component.IsContractuallyValid.ToYNString();
			if (IsAddedButNotApplied(component))
			{
				text += " !"; // Indicate added with no applied state.
			}
			return text;
		}

		/// <summary>
		/// Determines whether the specified device component has been added to the current resolved contract but has not been applied.
		/// </summary>
		/// <param name="component">The device component on which to operate.</param>
		/// <returns><c>true</c> if added; otherwise, <c>false</c>.</returns>
		private static Boolean IsAddedButNotApplied(this IxsaRioComponent component)
		{
			// All three conditions must hold; this matches the "!" case of the received-state
			// column.
			return component.IsContractuallyValid && component.IsValidatedByBulkStatus && component.LastReceivedData == null;
		}

		#endregion

		#region PUBLIC METHODS ----------------------------------------------

		/// <summary>
		/// Prints the specified components.
		/// </summary>
		/// <param name="components">The components.</param>
		/// <param name="verbose">Any verbose parameter.</param>
		public static void Print(IEnumerable<IxsaRioComponent> components, Boolean verbose = false)
		{
			// Verbose selects whether the second column group is included alongside the three
			// summary columns.
			Console.WriteLine(ComponentsTabulator.Tabulate(components, verbose));
		}

		#endregion
	}
}
