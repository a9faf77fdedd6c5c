using System.ComponentModel.Composition;
using PRIRORA.CmdInterp;
using UtilsLib;
using UtilsLib.Composition;

namespace DanteDotNet.Diagnostics
{
	/// <summary>
	/// Exported as a bootstrap component so the composition container builds it, which registers
	/// the DANTE level with the shared interpreter.
	/// </summary>
	[Export(typeof(IServerBootstrapComponent))]
	internal sealed class ViewService : InitComponentImporter<ICommand>, IServerBootstrapComponent
	{
		private readonly CmdInterp.CmdLevel thisLevel = new CmdLevel("DANTE", "Dante diagnostics.");

		/// <summary>
		/// Executed on import construction of the class.
		/// </summary>
		[ImportingConstructor]
		public ViewService()
		{
			TraceConstruction();
				
			// Register the dante command hierarchy level
			Singleton<Interp>.Instance.AddCmd(thisLevel);
		}

		/// <summary>
		/// Called when imports are satisfied.
		/// </summary>
		protected override void HandleImportsSatisfied()
		{
			// Base handling runs first so Components holds every imported ICommand before they are
			// attached below.
			base.HandleImportsSatisfied();

			// Add all diagnostic commands to the dante level
			foreach (ICommand cmd in Components)
			{
				// Each command adds itself under DANTE; the level was already registered in the
				// constructor.
				cmd.AddToLevel(thisLevel);
			}
		}

		#region IServerBootstrapComponent Interface
		/// <summary>
		/// Called by the excecutor at construction of this component.
		/// </summary>
		public void TraceConstruction()
		{
			this.TraceConstructionExtension();
		}
		#endregion
	}
}
