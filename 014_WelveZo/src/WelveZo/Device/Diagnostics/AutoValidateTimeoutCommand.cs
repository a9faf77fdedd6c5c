/*
 * Implements a console command that either sets or shows the auto-validation timeout, in
 * milliseconds, held by TxManagerController rather than by any single device.
 */
using System;
using System.ComponentModel.Composition;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.WelveZo.Device;
using PRIRORA.WelveZo.Diagnostics;

namespace WelveZo.Device.Diagnostics
{
	/// <summary>
	/// Exported as a MEF Command part like the other diagnostics commands.
	/// </summary>
	[Export(typeof (Command))]
	internal sealed class AutoValidateTimeoutCommand : Command
	{
		#region MEMBERS ----------------------------------------------------

		private const String TimeoutArgument = "timeout";

		#endregion

		#region CONSTRUCTOR ------------------------------------------------

		public AutoValidateTimeoutCommand()
		{
		}

		#endregion

		#region Command ABSTRACT PROPERTIES ---------------------------------

		public override CmdBase BuildCmd
			=> new Cmd("AutoVALidateTimeout", "Timeout for PRIRORA ConMon device Auto Validation.", Execute,
				new OptionalArgument(TimeoutArgument, "New timeout value in milliseconds. (Otherwise, will display current value"));

		#endregion

		#region IMPLEMENTATION ----------------------------------------------

		private void Execute(UserArgumentValues args)
		{
			UInt32 timeout;

			// A value read as an unsigned 32-bit number is applied and echoed, and the method
			// returns so the current value isn't printed as well.
			if (args.GetUInt32ValueForArgument(TimeoutArgument, out timeout))
			{
				TxManagerController.SetAutoValidateTimeout(timeout);
				Console.WriteLine("Set Auto Validation Timeout to {0} ms.", timeout);

				return;
			}

			// Reached when no timeout value is obtained, so the command then acts as a query.
			var currentTimeout = TxManagerController.GetAutoValidateTimeout();
			Console.WriteLine("Current Auto Validation Timeout: {0} ms.", currentTimeout);
		}

		#endregion
	}
}
