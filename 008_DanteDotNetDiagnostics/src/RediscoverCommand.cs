/*
 * Defines the REDISCover command, which asks the shared browser to rediscover devices and prints
 * on the console whether that call succeeded.
 */
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Browsing;
using PRIRORA.DanteDotNet.Diagnostics.Browsing;
using System;

namespace DanteDotNet.Diagnostics
{
	/// <summary>
	/// Command object which prompts rediscovery of devices
	/// </summary>
	internal sealed class RediscoverCommand : PRIRORA.DanteDotNet.Diagnostics.Browsing.Command
	{
		//=============================================================================
		// PUBLIC PROPERTIES

        public RediscoverCommand()
        {
        }

        public override Cmd Cmd
        {
            get { return new Cmd("REDISCover", "Prompts discovery of devices that may have been missed.", RequestRediscovery); }
        }

		//=============================================================================
		// PRIVATE METHODS

		private void RequestRediscovery()
		{
			Browser browser = BrowserProvider.Instance.Browser;

			// Rediscover's boolean result picks one of two messages; on success the text says only
			// that rediscovery was requested.
			if (!browser.Rediscover())
			{
				Console.WriteLine("Rediscovery failed.");
				return;
			}

			Console.WriteLine("Rediscovery requested.");
		}
	}
}
