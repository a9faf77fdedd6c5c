/*
 * Defines the BrowsingDelay console command, which reads one integer millisecond value from the
 * interpreter's current line and passes it to the shared browser as its browsing thread diagnostic
 * delay.
 */
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Browsing;
using PRIRORA.UtilsLib;
using System;

namespace DanteDotNet.Diagnostics
{
	/// <summary>
	/// Command object which enables setting of thread diagnostic delay in browsing 
	/// </summary>
	internal sealed class BrowsingDelayCommand: PRIRORA.DanteDotNet.Diagnostics.Browsing.Command
	{
		//=============================================================================
		// PUBLIC PROPERTIES

        public BrowsingDelayCommand()
        {
        }

        public override Cmd Cmd
        {
            get { return new Cmd("BrowsingDelay", "Set Diagnostic Browsing Delay in MS.", SetBrowsingDelay); }
        }

		//=============================================================================
		// PRIVATE METHODS

		private void SetBrowsingDelay()
		{
			int delayMs;

			// The end-of-line check comes before reading, so a bare BrowsingDelay with no number
			// prints a message and returns without touching the browser's delay.
			if ( Singleton<Interp>.Instance.EndOfLine() )
			{
				Console.WriteLine( "Missing time in ms paramaeter" );
				return;
			}

			Singleton<Interp>.Instance.GetInt( out delayMs );

			BrowserProvider.Instance.Browser.SetBrowsingThreadDiagnosticDelay( (uint) delayMs );
		}
	}
}
