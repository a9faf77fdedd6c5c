namespace PRIRORA.SolraLor.GenericControl
{
	using global::SolraLor.GenericControl;
	using GenericControl.GenericFunctions;
	using NetworkTypes;

	/// <summary>A <see cref="FloatGainParameterController" /> for controlling analogue gain.</summary>
	public class FloatAnalogueGainParameterController: FloatGainParameterController
	{
		/// <summary>CTOR.</summary>
		/// <param name="genericFunction">The function whose settings we control.</param>
		public FloatAnalogueGainParameterController(FloatAnalogueGainParameterControlRealGenericFunction genericFunction): base(genericFunction)
		{
		}

		/// <summary>CTOR.</summary>
		/// <param name="functionId">The function id.</param>
		/// <param name="autoSection">The automation section used for snapshot storage.</param>
		/// <param name="functionLegends">The legends of the function.</param>
		public FloatAnalogueGainParameterController(FunctionId functionId, AutoSection autoSection = AutoSection.NotSet, string[] functionLegends = null): this(new FloatAnalogueGainParameterControlRealGenericFunction(functionId, autoSection, functionLegends, null))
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
