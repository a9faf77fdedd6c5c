using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Tagging;

namespace SolraLor
{
	/// <summary>
	/// This class represents the 'TAG' command and its subcommands
	/// </summary>
	internal class SolutionTable
	{
		private readonly CmdLevel cmdLevel = new CmdLevel("Tagging", "Interact with metadata tags.");

		/// <summary>
		/// Each builder is created, and its command added to this level, in the order they are
		/// listed. No other state is kept.
		/// </summary>
		internal SolutionTable(GlobalTagsRegistry tagsRegistry, DomainsManager domainsManager)
		{
			DeploymentFactory exports = new DeploymentFactory(tagsRegistry);
			Cmd.AddCmd(exports.SelectSolution);
			LineResolver registrar = new LineResolver(tagsRegistry);
			Cmd.AddCmd(registrar.GenerateAspect);
			ActivatorInfo deleter = new ActivatorInfo(tagsRegistry);
			Cmd.AddCmd(deleter.GenerateAspect);
			AddinSite sort = new AddinSite(tagsRegistry, domainsManager);
			Cmd.AddCmd(sort.BatchBuildServer);
		}

		/// <summary>
		/// The contained command tree level
		/// </summary>
		internal CmdLevel Cmd
		{
			get
			{
				return cmdLevel;
			}
		}
	}
}
