using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.SolraLor.Snapshotting;

namespace SolraLor
{
	/// <summary>
	/// Assistant to register commands with the cli.
	/// </summary>
	/// <remarks>
	/// When an assistant is created, the commands it provides are immediately registered into the command tree as
	/// children of the implementing class.
	/// </remarks>
	internal class OptionsDesigner
	{
		/// <summary>
		/// Commands added through Cmd become children of this level, grouping the snapshot commands
		/// under one branch.
		/// </summary>
		private readonly CmdLevel cmdLevel = new CmdLevel("SNAPshot", "Interact with I/O Net snapshots.");
		
		internal OptionsDesigner(Snapshotter snapshotter, DomainsManager domains, IProvidesLocalHost localHostProvider, IProvidesLogicalsHost logicalsHostProvider, AssemblyLayout layout)
		{
			var assistant = new OutlineManager(snapshotter, domains, localHostProvider, logicalsHostProvider);
			Cmd.AddCmd(assistant.PublishXmlFile);

			var assistant1 = new AspectProvider(snapshotter);
			Cmd.AddCmd(assistant1.QuoteSolution);

			// The sync command may be null when the layout has no file rotator, and it is still
			// passed to AddCmd.
			var assistant4 = new ServerManager(layout);
			Cmd.AddCmd(assistant4.ExtractActivator);
		}
		
		internal CmdLevel Cmd { get { return cmdLevel; } }
	}
}
