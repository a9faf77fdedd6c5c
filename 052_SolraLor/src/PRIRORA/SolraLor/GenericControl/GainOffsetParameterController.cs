namespace PRIRORA.SolraLor.GenericControl
{
	using global::SolraLor.GenericControl;
	using NetworkTypes;

	/// <summary>Controls a gain offset <see cref="Parameter" />.</summary>
	public sealed class GainOffsetParameterController: GainParameterController
	{
		/// <summary>Construct.</summary>
		/// <param name="functionId">The function id.</param>
		public GainOffsetParameterController(FunctionId functionId): base(new FileDictionaryDriveConverter(functionId))
		{
		}

		/// <summary>The gain offsetter provided by the controlled function.</summary>
		public IOffsetsValue<double> GainOffsetter => (GenericFunction as FileDictionaryDriveConverter);
	}
}
