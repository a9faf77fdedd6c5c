/*
 * Registers a console command that prints the names of every ConMon ChannelType enum value, so
 * users can see what the channel argument accepts.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics.ConMon;
using PRIRORA.UtilsLib;

// ReSharper disable once CheckNamespace
namespace DanteDotNet.Diagnostics
{
	internal class ChannelsCommand :
		Command
	{
		#region Self Initializing

		public ChannelsCommand()
		{
		}

		#endregion

		#region Command

		/// <summary>
		/// The help text for the channel argument in Command points users at this name, so renaming
		/// it means updating that text too.
		/// </summary>
		public const string ChannelsCmdName = "PCHannels";

		public override CmdBase Cmd => new Cmd(ChannelsCmdName,
			"Print valid channel types", PrintChannelTypes);

		public static void PrintChannelTypes()
		{
			Console.WriteLine(@"ConMon channel types: " +
							  Enum.GetNames(typeof(DanteFacade.ConMon.ChannelType)).AsString());
		}
		#endregion
	}
}
