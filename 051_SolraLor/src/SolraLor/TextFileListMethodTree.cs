using System;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Labelling;
using PRIRORA.CmdInterp;

namespace SolraLor
{
	/// <summary>
	/// Command to show all labels.
	/// </summary>
	internal sealed class TextFileListMethodTree
	{
		private CmdBase _showAllLabelsCmd;
		private readonly LabellingManager _labellingManager = LabellingManager.Instance;

		internal TextFileListMethodTree()
		{
			Cmd = new Cmd("ShowAllLabels", "Show all labels currently registered.", Execute);
		}

		/// <summary>
		/// The command that shows all labels.
		/// </summary>
		public CmdBase Cmd
		{
			get => _showAllLabelsCmd;
			private set => _showAllLabelsCmd = value;
		}

		/// <summary>
		/// Prints the labels of every labelling system.
		/// </summary>
		private void Execute(UserArgumentValues args)
		{
			try
			{
				// Systems with no labels still print their header and a trailing blank line.
				foreach (LabellingSystem labelsDb in _labellingManager.LabellingSystems)
				{
					Console.WriteLine("LabellingSystem:  " + labelsDb.LabellingSystemId.ToString() + "\n");

					foreach (Label label in labelsDb.AllLabels)
					{
						Console.WriteLine($"Label Id, Name: '{label.Id}', '{label.Name}'");
					}

					Console.WriteLine();
				}
			}
			catch (Exception e)
			{
				Console.WriteLine("Encountered an error showing all labels received: " + e.Message);
			}
		}
	}
}
