/*
 * Defines the RemoveLabelAssociation command, which removes the association for one SolraLor
 * address from a chosen labelling system through the shared LabellingManager. The Cmd is built
 * once in the constructor with two mandatory arguments. Execute checks the system, rejects
 * Unknown, then reads and parses the address. It calls TryDeregisterLabelAssociation only if every
 * step succeeded, and each failing step prints a message and returns.
 */
using System;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Labelling;
using PRIRORA.CmdInterp;

namespace SolraLor
{
	/// <summary>
	/// Command to remove a label association from a labelling system
	/// </summary>
	internal sealed class TreeNodeConverterMethodTree
	{
		private const string LabellingSystemArg = "LabellingSystem";
		private const string AddressArg = "Address";

		private CmdBase _removeLabelAssociationCmd;
		private readonly LabellingManager _labellingManager = LabellingManager.Instance;

		internal TreeNodeConverterMethodTree()
		{
			Cmd = new Cmd("RemoveLabelAssociation", "Remove label association from specified labelling system.", Execute,
				new MandatoryArgument(LabellingSystemArg, "The labelling system to remove label association from."),
				new MandatoryArgument(AddressArg, "The address of the label association to remove."));
		}

		/// <summary>
		/// The command that removes a label association.
		/// </summary>
		public CmdBase Cmd
		{
			get => _removeLabelAssociationCmd;
			private set => _removeLabelAssociationCmd = value;
		}

		/// <summary>
		/// Removes the label association at the given address.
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

				// Unknown can be parsed like any other member, so it is refused explicitly before
				// the address is read.
				if (labellingSysId == LabellingSystemId.Unknown)
				{
					Console.WriteLine("LabellingSystemId is Unknown.");
					return;
				}

				if (!args.GetValueForArgument(AddressArg, out string addressStr))
				{
					Console.WriteLine("Address value was not sufficient.");
					return;
				}

				// The address string must parse directly as an Address; domain names are not
				// resolved.
				if (!Address.TryParse(addressStr, out Address solraLorAddress))
				{
					Console.WriteLine($"Unable to resolve '{addressStr}' as address.");
					return;
				}

				// A false result ends the command with a message naming both the address and the
				// system, so the confirmation below is printed only after a removal.
				if (!_labellingManager.TryDeregisterLabelAssociation(labellingSysId, solraLorAddress))
				{
					Console.WriteLine($"Unable to remove address {solraLorAddress.ToString()} from labelling system: {labellingSysId.ToString()}, likely doesn't exist.");
					return;
				}

				Console.WriteLine($"Called RemoveLabelAssociationCommand to remove address {solraLorAddress.ToString()} from labelling system: {labellingSysId.ToString()}");
			}
			catch (Exception e)
			{
				// Exceptions are caught and printed so the interpreter keeps running.
				Console.WriteLine("Encountered an error showing all labels received: " + e.Message);
			}
		}
	}
}
