/*
 * Registers a console command that prints the names of every ConMon ChannelDirection enum value,
 * so users can see what the direction argument accepts.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics.ConMon;
using PRIRORA.UtilsLib;

// ReSharper disable once CheckNamespace
namespace DanteDotNet.Diagnostics
{
	internal class DirectionsCommand :
		Command
	{
		#region Self Initializing

		public DirectionsCommand()
		{
		}

		#endregion

		#region Command

		/// <summary>
		/// The help text for the direction argument in Command points users at this name, so keep
		/// the two in step.
		/// </summary>
		public const string DirectionsCmdName = "PDIRections";

		public override CmdBase Cmd => new Cmd(DirectionsCmdName,
			"Print valid channel directions", PrintChannelDirections);

		public static void PrintChannelDirections()
		{
			Console.WriteLine(@"ConMon channel directions: " +
							  Enum.GetNames(typeof(DanteFacade.ConMon.ChannelDirection)).AsString());
		}
		#endregion
	}
}
