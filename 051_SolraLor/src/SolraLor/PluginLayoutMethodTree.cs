using System;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Labelling;
using PRIRORA.CmdInterp;

namespace SolraLor
{
	/// <summary>
	/// Command to get all label associations.
	/// </summary>
	internal sealed class PluginLayoutMethodTree
	{
		private CmdBase _showAllLabelAssociationsCmd;
		private readonly LabellingManager _labellingManager = LabellingManager.Instance;

		internal PluginLayoutMethodTree()
		{
			Cmd = new Cmd("ShowAllLabelAssociations", "Show all label associations currently registered.", Execute);
		}

		/// <summary>
		/// The command that shows all label associations.
		/// </summary>
		public CmdBase Cmd
		{
			get => _showAllLabelAssociationsCmd;
			private set => _showAllLabelAssociationsCmd = value;
		}

		/// <summary>
		/// Prints the label associations of every labelling system.
		/// </summary>
		private void Execute(UserArgumentValues args)
		{
			try
			{
				// Every labelling system is printed, including ones with no associations, which
				// show just a header and a blank line.
				foreach (LabellingSystem labelSys in _labellingManager.LabellingSystems)
				{
					Console.WriteLine("LabellingSystem:  " + labelSys.LabellingSystemId.ToString() + "\n");

					foreach (LabelAssociation association in labelSys.AllLabelAssociations)
					{
						Console.WriteLine($"Label Id: '{association.LabelId.ToString()}', SolraLor Address: '{association.Address}'");
					}

					// Blank line separates one labelling system's block from the next.
					Console.WriteLine();
				}
			}
			catch (Exception e)
			{
				Console.WriteLine("Encountered an error showing all label associations received: " + e.Message);
			}
		}
	}
}
