/*
 * Exposes the CmdInterp command object, typed as CmdBase, that an implementer supplies.
 */
using PRIRORA.CmdInterp;

namespace PRIRORA.SolraLor.GenericControl.Diagnostics
{
	public interface ICommand
	{
		CmdBase Cmd { get; }
	} // interface ICommand
}
