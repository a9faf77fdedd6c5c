/*
 * Collects exported ICommand components into a GenericControl command level attached to
 * SolraLorCmdLevel. GenericControlCommand's explicit Cmd throws NotSupportedException.
 */
using System;
using System.ComponentModel.Composition;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Diagnostics.Init;
using PRIRORA.SolraLor.GenericControl.Diagnostics;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform.Composition;
namespace SolraLor.GenericControl
{
	abstract class GenericControlCommand : ICommand
	{
        CmdBase ICommand.Cmd { get { throw new NotSupportedException(); } }
	}

	/// <summary>
	/// Shared, so the GenericControl level is added to SolraLorCmdLevel only once.
	/// </summary>
	[PartCreationPolicy(CreationPolicy.Shared)]
	[Export(typeof(IServerBootstrapComponent))]
	sealed class GenericControlCommandImporter : InitComponentImporter<ICommand>, IServerBootstrapComponent {
	    readonly CmdLevel cmdLevel = new CmdLevel(
		    "GenericControl","Commands related to SolraLor.GenericControl.");

	    /// <summary>
	    /// Not public; the instance comes from composition as a shared part.
	    /// </summary>
	    GenericControlCommandImporter() {
		    TraceConstruction();
	    }
		public void TraceConstruction() {
			this.TraceConstructionExtension();
		}

		/// <summary>
		/// After imports are satisfied, the level is attached to SolraLorCmdLevel first and then
		/// each imported component's Cmd is added; a Cmd getter that throws propagates out of this
		/// method.
		/// </summary>
		protected override void HandleImportsSatisfied() {
			base.HandleImportsSatisfied();
			SolraLorCmdLevel.AddCmd(this.cmdLevel);
			foreach (ICommand k in Components)
				this.cmdLevel.AddCmd(k.Cmd);
		}
	}
}
