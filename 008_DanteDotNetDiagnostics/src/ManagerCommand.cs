/*
 * Implements the MANager command, which either prints the ConMon manager's status or sets its
 * active network interfaces and then prints the status. Each run creates and disposes its own
 * manager client. The Verbose switch raises the shared Command.Trace level only for the duration
 * of the call.
 */
using System;
using System.Diagnostics;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.DanteDotNet.Diagnostics.ConMon;
using PRIRORA.UtilsLib;

// ReSharper disable once CheckNamespace
namespace DanteDotNet.Diagnostics
{
	internal class ManagerCommand :
		Command
	{
		#region Self Initializing

		public ManagerCommand()
		{
		}

		#endregion

		#region Command

		private const string ManagerCmdName = "MANager";

		private static readonly OptionalArgument SetActiveInterfacesArg =
			new OptionalArgument("SetActiveInterfaces", @"Set the active network interface(s); comma-separate in quotes, i.e. ""primary, secondary""."
				);

		private static readonly SwitchArgument VerboseArg =
			new SwitchArgument('v', "Verbose", "Display verbose output.");

		public override CmdBase Cmd => new Cmd(ManagerCmdName,
			"Interact with the ConMon Manager; provide no args for status.",
			ExecuteManager,
			SetActiveInterfacesArg, VerboseArg);

		/// <summary>
		/// With no SetActiveInterfaces argument the method prints the manager status, as the
		/// help text describes.
		/// </summary>
		private void ExecuteManager(UserArgumentValues args)
		{
			// Trace here is the inherited Command.Trace source; its level is saved so the finally
			// block can restore it even if creating or using the client throws.
			SourceLevels originalLevel = Trace.Switch.Level;
			if (args.ArgumentIsPresent(VerboseArg.Name))
			{
				Trace.Switch.Level = SourceLevels.Verbose;
			}

			try
			{
				if (!args.GetValueForArgument(SetActiveInterfacesArg.Name, out string argValue))
				{
					using (PRIRORA.DanteDotNet.ConMon.ConMonManagerClient statusClient = DanteAPI.CreateConMonManagerClientInstance())
					{
						ManagerPrinter.PrintManager(statusClient);
					}
					return;
				}

				using (PRIRORA.DanteDotNet.ConMon.ConMonManagerClient managerClient = DanteAPI.CreateConMonManagerClientInstance())
				{
					// Example: "primary,,secondary" splits into three pieces, the empty one is
					// dropped, and trimming yields [primary, secondary]. The length check runs
					// before Trim, so a piece of only spaces, as in "a, ,b", passes it and becomes
					// an empty string.
					string[] networks = argValue
						.Split(',')
						.Where(str => str.Length > 0)
						.Select(str => str.Trim())
						.ToArray();

					Console.WriteLine("Setting interfaces to {0}...", networks.AsString());
					managerClient.SetActiveInterfaces(networks);
					ManagerPrinter.PrintManager(managerClient);
				}
			}
			finally
			{
				Trace.Switch.Level = originalLevel;
			}
		}

		#endregion
	}
}
