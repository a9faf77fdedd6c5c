/*
 * Holds one diagnostic command level and nests it under a parent level when asked; MEF exports a
 * single shared instance both as ICommand and as its concrete type.
 */
using System.ComponentModel.Composition;
using PRIRORA.DanteDotNet.Diagnostics;

namespace PRIRORA.TempestDante.IODevice.Diagnostics
{
	/// <summary>
	/// Defines a diagnostic command-line interface level for working with I/O devices.
	/// </summary>
	[Export( typeof( ICommand ) )]
	[Export]
	[PartCreationPolicy( CreationPolicy.Shared )]
    public sealed class DeviceCommandLevel : ICommand
    {
        #region Fields

		public const string Name = "IODevice";

		private readonly CmdInterp.CmdLevel level = new CmdInterp.CmdLevel(Name, "Dante I/O Device diagnostics");
        #endregion

        #region Properties
		internal CmdInterp.CmdLevel Level
		{
			get { return this.level; }
		}

	    #endregion

	    #region Methods - ICommand

		void ICommand.AddToLevel( CmdInterp.CmdLevel level )
		{
			// The parameter hides the field of the same name here, so the parent level receives
			// this.Level beneath it.
			level.AddCmd( this.Level );
		}
        #endregion
    }
}
