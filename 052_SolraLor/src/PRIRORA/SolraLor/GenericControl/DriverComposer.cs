namespace PRIRORA.SolraLor.GenericControl
{
	using Construction;

	/// <summary>A static utility class that registers the parameter controller factories with the <see cref="Profiler" />.</summary>
	public static class DriverComposer
	{
		/// <summary>Register the parameter controller factories supported in this assembly.</summary>
		public static void ComposeDriver()
		{
			// Registers every factory in a single call; a controller type whose factory is missing
			// from this array cannot be built through the profiler.
			Profiler.Instance.RegisterParameterControllerFactories
			(
				new ParameterControllerFactory[]
				{
					new BoolParameterControllerFactory(),
					new FloatAnalogueGainParameterControllerFactory(),
					new PulseParameterControllerFactory(),
					new StringParameterControllerFactory(),
					new SwitchWithMomentaryParameterControllerFactory()
				}
			);
		}
	}
}
