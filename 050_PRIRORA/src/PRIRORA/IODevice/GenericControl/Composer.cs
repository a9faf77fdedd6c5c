/*
 * Registers three device control component factories with the shared registry when this exported
 * bootstrap component is constructed. Slots built afterwards then create a component from each of
 * them.
 */
using System.ComponentModel.Composition;
using PRIRORA.IODevice.GenericControl;
using PRIRORA.UtilsLib.Platform.Composition;

namespace PRIRORA.IODevice.GenericControl
{
	[Export(typeof(IServerEarlyBootstrapComponent))]
	[PartCreationPolicy(CreationPolicy.Shared)]
	public class Composer : ServerEarlyBootstrapComponent
	{
		public Composer()
		{
			DeviceControlComponentFactoryRegistry.Instance.RegisterFactories(
				new IBuildsDeviceControlComponent[]
				{
					new global::IODevice.GenericControl.DeviceClassificationAssignerFunction.Factory(),
					new DeviceIsOnlineAssignerFunction.Factory(),
					new DeviceNameAssignerFunction.Factory()
				});
		}
	}
}
