/*
 * Builds the editor's top-level view model from a Toolbar and an UpdateViewModel holding one
 * DanteUpdater, whose EditorConverter reports every function as located in hardware.
 */
using PRIRORA.DanteUpdateClient;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Versioning;

namespace NetworkIOUpdater
{
	internal sealed class FormEditor : ContainerViewModel
	{
		private readonly Toolbar advancedSettings;
		private readonly UpdateViewModel updateViewModel;

		public FormEditor ( )
		{
			AddChildren ( new ViewModel [ ]
			{
				advancedSettings = new Toolbar ( ) ,
				updateViewModel = new UpdateViewModel ( new Updater []
				{
					new DanteUpdater ( new EditorConverter ( ) ) ,
				} ) ,
			} );
		}

		public Toolbar Settings { get { return ( advancedSettings ); } }
		public UpdateViewModel Versions { get { return ( updateViewModel ); } }
	}

	internal sealed class EditorConverter : IProvidesFunctionsLocation
	{
		public AssignerFunctionLocation GetFunctionsLocation ( FunctionId functionId )
		{
			// Ignores functionId, so any function id, known or not, resolves to the hardware
			// location.
			return ( AssignerFunctionLocation.Hardware );
		}
	}
}
