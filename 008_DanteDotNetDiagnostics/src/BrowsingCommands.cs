using PRIRORA.DanteDotNet.Diagnostics;
using PRIRORA.CmdInterp;
using System.ComponentModel.Composition;

namespace DanteDotNet.Diagnostics
{
	/// <summary>
	/// Provider of Browsing-related commands.
	/// </summary>
	[Export(typeof(ICommand))]
	internal sealed class BrowsingCommands: ICommand
	{
		//=================================================================
		// INTERFACE

        private readonly CmdLevel browsingLevel;

        public BrowsingCommands()
		{
			// All browsing commands live under one "Browsing" sublevel instead of the caller's
			// level.
			browsingLevel = new CmdLevel( "Browsing", "Browsing commands" );

			// Trailing comments show the capitalised part of each command name.
			browsingLevel.AddCmd( new BrowsingDelayCommand().Cmd );		// BrowsingDelay
			browsingLevel.AddCmd( new DevicesCommand().Cmd );				// Devices
			browsingLevel.AddCmd( new RediscoverCommand().Cmd );			// REDISCover
			browsingLevel.AddCmd( new RestartCommand().Cmd );			// RESTart
			browsingLevel.AddCmd( new SummaryCommand().Cmd );			// Summary			
		}

		/// <summary>
		/// Allows command to attach themselves to the supplied level.
		/// </summary>
		/// <param name="level">The level to which the commands should add themselves.</param>
		public void AddToLevel( CmdLevel level )
		{
			// Adds the whole sublevel as a single entry.
			level.AddCmd( browsingLevel );
		}
	}
}
