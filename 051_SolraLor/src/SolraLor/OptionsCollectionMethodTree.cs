/*
 * Defines the UpdateLabelAssociation command, which points a SolraLor address at a different label
 * id within one labelling system via the shared LabellingManager. The constructor builds the Cmd
 * with three mandatory arguments. Execute validates them in a fixed order (system, new label id,
 * address) and prints the first failure it meets. Only when all three pass does it build a
 * LabelAssociation and ask the manager to update it, printing a failure message if the manager
 * refuses.
 */
using System;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Labelling;
using PRIRORA.CmdInterp;

namespace SolraLor
{
	/// <summary>
	/// Command to update a label association in the specified labelling system.
	/// </summary>
	internal sealed class OptionsCollectionMethodTree
	{
		private const string LabellingSystemArg = "LabellingSystem";
		private const string AddressArg = "Address";
		private const string NewLabelIdArg = "NewLabelId";

		private CmdBase _updateLabelAssociationCmd;
		private readonly LabellingManager _labellingManager = LabellingManager.Instance;

		internal OptionsCollectionMethodTree()
		{
			Cmd = new Cmd("UpdateLabelAssociation", "Update label association to specified labelling system.", Execute,
				new MandatoryArgument(LabellingSystemArg, "The labelling system to change label in"),
				new MandatoryArgument(AddressArg, "The associated SolraLor Address"),
				new MandatoryArgument(NewLabelIdArg, "The new label id"));
		}

		/// <summary>
		/// The command that updates a label association.
		/// </summary>
		public CmdBase Cmd
		{
			get => _updateLabelAssociationCmd;
			private set => _updateLabelAssociationCmd = value;
		}

		/// <summary>
		/// Associates the given address with the new label id.
		/// </summary>
		private void Execute(UserArgumentValues args)
		{
			try
			{
				if (!args.GetEnumValueForArgument(LabellingSystemArg, out LabellingSystemId labellingSysId))
				{
					Console.WriteLine("LabellingSystem value was not sufficient.");
					return;
				}

				// Unknown is a valid parse result, so it is filtered out here.
				if (labellingSysId == LabellingSystemId.Unknown)
				{
					Console.WriteLine($"{labellingSysId} is not a valid LabelsDatabaseSystem.");
					return;
				}

				// The label id is checked before the address, so a bad id is reported even when
				// the address is also wrong.
				if (!args.GetUshortValueForArgument(NewLabelIdArg, out ushort newLabelId))
				{
					Console.WriteLine("NewLabelId value was not able to convert to ushort.");
					return;
				}

				if (!args.GetValueForArgument(AddressArg, out string addressStr))
				{
					Console.WriteLine("Address value was not sufficient.");
					return;
				}

				// Only numeric addresses are accepted here; the text goes straight to
				// Address.TryParse with no domain-name lookup.
				if (!Address.TryParse(addressStr, out Address solraLorAddress))
				{
					Console.WriteLine($"Unable to resolve '{addressStr}' as address.");
					return;
				}

				// The manager returns false when it cannot apply the update. No cause is shown;
				// only the address is echoed.
				if (!_labellingManager.TryUpdateLabelAssociation(labellingSysId, new LabelAssociation(solraLorAddress, newLabelId)))
				{
					Console.WriteLine($"Failed to Update Label Association with '{addressStr}' as address.");
					return;
				}

				Console.WriteLine($"Called AddLabelAssociationCommand with {labellingSysId.ToString()}, {addressStr}, {newLabelId.ToString()}");
			}
			catch (Exception e)
			{
				Console.WriteLine("Encountered an error showing all labels received: " + e.Message);
			}
		}
	}
}
