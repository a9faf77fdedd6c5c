/*
 * HasBitFlag is true only when every bit of the given flag is set, so A|B tested for A|C is false.
 */
namespace PRIRORA.SolraLor.Parameters
{
	public static class ControllerCapabilitiesExtensions
	{
		public static bool HasBitFlag(
			this ControllerCapabilities controllerCapabilities,
			ControllerCapabilities controllerCapability)
		{
			return
				(controllerCapabilities & controllerCapability)
				==
				controllerCapability;
		}
	}
}
