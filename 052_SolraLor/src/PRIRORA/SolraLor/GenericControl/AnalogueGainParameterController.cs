namespace PRIRORA.SolraLor.GenericControl
{
	using global::SolraLor.GenericControl;
	using NetworkTypes;

	/// <summary>A <see cref="GainParameterController" /> for controlling analogue gain.</summary>
	public sealed class AnalogueGainParameterController : GainParameterController
	{
		/// <summary>Construct.</summary>
		/// <param name="functionId">The function id.</param>
		/// <param name="autoSection">The automation section used for snapshot storage.</param>
		public AnalogueGainParameterController(FunctionId functionId, AutoSection autoSection = AutoSection.NotSet)
			: base(new TextFileSerializerDriveConverter(functionId, autoSection))
		{
		}

		/// <summary>Construct.</summary>
		/// <param name="name">The name of the function.</param>
		/// <param name="regularity">The regularity of <paramref name="regular"/>.</param>
		/// <param name="regular">Ordering ordinal value.</param>
		/// <param name="index">Zero based index.</param>
		/// <param name="autoSection">The automation section used for snapshot storage.</param>
		public AnalogueGainParameterController(string name, AssignerRegularity regularity, int regular, int index, AutoSection autoSection)
			: this(new FunctionId(name, regularity, regular, index), autoSection)
		{
		}

		/// <summary>Attach a gain offsetter to the assigner function.</summary>
		/// <param name="gainOffsetter">The gain offsetter to attach.</param>
		public void AttachGainOffsetter(IOffsetsValue<double> gainOffsetter)
		{
			(GenericFunction.GenericAssignerFunction as GainOffsetKnobAssignerFunction).AttachOffsetter(gainOffsetter);
		}
	}
}
