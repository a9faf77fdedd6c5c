/*
 * Carries an optional FileCommand to command-progress event handlers; the value is fixed at
 * construction and may be null.
 */
using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.TalbeVik.Platform.FileSystem
{
	/// <summary>
	///  EventArgs For Command Progress.
	/// </summary>
	public class CommandProgressEventArgs : EventArgs
	{
		private readonly FileCommand? _Command;

		public CommandProgressEventArgs(FileCommand? cmd)
		{
			_Command = cmd;
		}

		public FileCommand? Command
		{
			get
			{
				return _Command;
			}
		}
	}
}
