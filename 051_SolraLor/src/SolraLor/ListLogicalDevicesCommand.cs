/*
 * Prints registered logical devices to the console, optionally narrowed by metadata tags. The LIST
 * command copies all logical device domains into an array. When the optional tag argument is
 * given, it resolves each comma-separated name through the global tags registry and keeps only
 * devices that carry those tags.
 */
using System;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.SolraLor.Tagging;
using PRIRORA.UtilsLib;

namespace SolraLor
{
	/// <summary>
	/// Commands for interacting with logical devices.
	/// </summary>
	internal sealed class ListLogicalDevicesCommand
	{
		private const string TagsArgument = "topLevelTags";

		/// <summary>
		/// <see cref="LogicalDevice" />s registry to interact with.
		/// </summary>
		private readonly LogicalDevicesRegistry _logicalDevicesRegistry;

		/// <summary>
		/// Cache of string to <see cref="GlobalTag" /> resolutions.
		/// </summary>
		private readonly GlobalTagsRegistry _globalTagsRegistry;

		internal ListLogicalDevicesCommand( LogicalDevicesRegistry logicalDevicesRegistry, GlobalTagsRegistry globalTagsRegistry )
		{
			_logicalDevicesRegistry = logicalDevicesRegistry;
			_globalTagsRegistry = globalTagsRegistry;
		}

		/// <summary>
		/// Command to list logical devices.
		/// </summary>
		public CmdBase Command
		{
			get { return new Cmd( "LIST", "Lists logical devices.", List, new OptionalArgument( TagsArgument, "Any metadata tags by which to filter results (comma separated)." ) ); }
		}

		private void List( UserArgumentValues args )
		{
			var slots = _logicalDevicesRegistry.AllLogicalDeviceDomains.ToArray();

			string tagList;
			if( args.GetValueForArgument( TagsArgument, out tagList ) ) {
				// Each name is trimmed and then resolved, and names the registry does not know
				// resolve to null and are dropped. So "a, b" with only a registered filters on a
				// alone, and a list of only unknown names passes an empty array to HasTags.
				string[] tagNames = tagList.Split( ',' )
					.Select( tag => tag.Trim() )
					.Select( tag => _globalTagsRegistry.GetTag( tag ) )
					.WhereNotNull()
					.Select( tag => tag.Name )
					.ToArray();
				slots = slots.Where( slot => slot.HasTags( tagNames ) ).ToArray();
			}

			// This message covers both an empty registry and a tag filter that matched nothing.
			if( slots.Length == 0 ) {
				Console.WriteLine( "No logical devices found." );
				return;
			}

			foreach( var slot in slots ) Console.WriteLine( slot );
		}
	}
}
