/*
 * Abstract ICommand base whose Cmd, read through the interface, throws NotSupportedException
 * unless a subclass re-implements ICommand.
 */
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.GenericControl.Diagnostics;
using PRIRORA.UtilsLib;
using System;

namespace SolraLor.GenericControl
{
	abstract class FormHelper : ICommand
	{
		protected FormHelper()
		{
		}

		CmdBase ICommand.Cmd
		{
			get
			{
				throw new NotSupportedException();
			}
		}
	}
}
