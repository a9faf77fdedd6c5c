namespace PRIRORA.SolraLor.GenericControl
{
	using GenericFunctions;

	/// <summary>A controller for a bool parameter driven by an enum function.</summary>
	/// <typeparam name="TEnum">The enum type.</typeparam>
	public abstract class EnumToBoolParameterController<TEnum>: ParameterController<bool> where TEnum: struct
	{
		/// <summary>CTOR.</summary>
		/// <param name="function">The function the controller controls.</param>
		protected EnumToBoolParameterController(BoolParameterControlEnumGenericFunction<TEnum> function): base(function)
		{
		}
	}
}
