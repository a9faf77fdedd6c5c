namespace PRIRORA.SolraLor.GenericControl
{
	using GenericControl;
	using GenericFunctions;

	/// <summary>A controller for an enum parameter driven by a bool function.</summary>
	/// <typeparam name="TEnum">The enum type.</typeparam>
	public class BoolToEnumParameterController<TEnum>: ParameterController<TEnum> where TEnum: struct
	{
		/// <summary>CTOR.</summary>
		/// <param name="genericFunction">The function the controller controls.</param>
		public BoolToEnumParameterController(EnumParameterControlBoolGenericFunction<TEnum> genericFunction): base(genericFunction)
		{
		}
	}
}
