using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Tagging;

namespace SolraLor
{
	/// <summary>
	/// Assistant to register commands with the cli.
	/// </summary>
	/// <remarks>
	/// When an assistant is created, the commands it provides are immediately registered into the command tree as
	/// children of the implementing class.
	/// </remarks>
	internal class AssistantSet
	{
		/// <summary>
		/// Commands added through Cmd become children of this level, so they are reached under the
		/// Logicals branch of the command tree.
		/// </summary>
		private readonly CmdLevel cmdLevel = new CmdLevel("Logicals", "Interact with logical devices.");
		
		internal AssistantSet(LogicalDevicesRegistry logicalDevices, DomainsManager domains, GlobalTagsRegistry tags)
		{
			// Each helper is constructed and its command added at once, so the commands exist as
			// soon as this object is constructed.
			var assistant = new ViewEventArgs(logicalDevices, domains);
			Cmd.AddCmd(assistant.PrintEditor);

			var assistant1 = new LineEditor(logicalDevices, tags);
			Cmd.AddCmd(assistant1.QuoteSolution);

			var assistant2 = new SelectionProvider(logicalDevices);
			Cmd.AddCmd(assistant2.AddWindow);
		}
		
		internal CmdLevel Cmd { get { return cmdLevel; } }
	}
}
