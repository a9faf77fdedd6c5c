using PRIRORA.UtilsLib;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Connections;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Diagnostics.Connections;

namespace SolraLor
{
	internal class ImageTypeDriveConverter
	{
		/// <summary>
		/// Help string relating to a named terminals argument.
		/// </summary>
		public const string nameToken = "(dot-separated, numerical address OR domain name)";

		/// <summary>
		/// Help string relating to a terminal IDs argument.
		/// </summary>
		public const string reasonCount = "(numerical Host ID OR a name string)";
			
		
			
		/// <summary>
		/// Both connection query commands are added to this one level in the constructor, and
		/// CleanAspect exposes that level to the caller.
		/// </summary>
		private readonly CmdLevel commandLevel = new CmdLevel ("CONNections", "Commands that interrogate connections on the network.");

		internal ImageTypeDriveConverter(NetManager netManager, DynamicPortsRegistry namedTermIDs, TerminalsPrinter termPrinter)
		{
			// The same network manager is handed to both sub-commands, so they query the same
			// network.
			var getObj = new XmlFileAttributeDriveConverter(netManager, namedTermIDs, termPrinter);
			commandLevel.AddCmd (getObj.SortVector);

			var setObj = new OptionsLayoutDriveConverter (netManager);
			commandLevel.AddCmd (setObj.BatchBuildEmulator);
		}

		/// <summary>
		/// A command level.
		/// </summary>
		public CmdBase CleanAspect => commandLevel;
	}
}
