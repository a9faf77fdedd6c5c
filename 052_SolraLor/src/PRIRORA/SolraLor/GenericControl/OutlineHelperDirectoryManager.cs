using PRIRORA.CmdInterp;

namespace PRIRORA.SolraLor.GenericControl
{
	/// <summary>
	/// Code that can be placed into an MEF export to gain access to command line
	/// commands.
	/// </summary>
	internal abstract class OutlineHelperDirectoryManager : Diagnostics.ICommand
	{
		/// <inheritdoc/>
		CmdBase Diagnostics.ICommand.Cmd => throw new System.NotSupportedException();
	}
}
