using PRIRORA.CmdInterp;

namespace PRIRORA.SolraLor.GenericControl
{
	/// <summary>
	/// Code that can be placed into an MEF export to gain access to command line
	/// commands.
	/// </summary>
	internal abstract class DiagnosticCommand : Diagnostics.ICommand
	{
		/// <inheritdoc/>
		CmdBase Diagnostics.ICommand.Cmd => throw new System.NotSupportedException();
	}
}
