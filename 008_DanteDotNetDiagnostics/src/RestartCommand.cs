/*
 * Defines the RESTart command, which asks the shared browser to restart browsing and prints on the
 * console whether that call succeeded.
 */
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Browsing;
using PRIRORA.DanteDotNet.Diagnostics.Browsing;
using System;

namespace DanteDotNet.Diagnostics
{
	/// <summary>
	/// Command object which restarts browsing
	/// </summary>
	internal sealed class RestartCommand : PRIRORA.DanteDotNet.Diagnostics.Browsing.Command
	{
		//=============================================================================
		// PUBLIC PROPERTIES

        public RestartCommand()
        {
        }

        public override Cmd Cmd
        {
            get { return new Cmd("RESTart", "Restart browsing using last used settings.", RequestRestart); }
        }

		//=============================================================================
		// PRIVATE METHODS

		private void RequestRestart()
		{
			Browser browser = BrowserProvider.Instance.Browser;

			// Restart's boolean result picks the message; on success it reports only that a
			// restart was requested.
			if (!browser.Restart())
			{
				Console.WriteLine("Restart failed.");
				return;
			}

			Console.WriteLine("Restart requested.");
		}
	}
}
