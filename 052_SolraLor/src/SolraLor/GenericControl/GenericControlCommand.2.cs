/*
 * Abstract ICommand base whose explicit Cmd property always throws NotSupportedException.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.GenericControl.Diagnostics;

namespace SolraLor.GenericControl
{
	internal abstract class GenericControlCommand : ICommand
	{
		CmdBase ICommand.Cmd
		{
			get { throw new NotSupportedException(); }
		}
	}
}
