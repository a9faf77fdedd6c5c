namespace PRIRORA.SolraLor.GenericControl
{
	using GenericFunctions;

	/// <summary>A <see cref="ParameterController{TEnum}"/> for a specific <see cref="Parameters.EnumParameter"/>.</summary>
	/// <typeparam name="TEnum">The enum type.</typeparam>
	public class EnumParameterController<TEnum>: ParameterController<TEnum> where TEnum: struct
	{
		/// <summary>Construct.</summary>
		/// <param name="genericFunction">The function the controller controls.</param>
		public EnumParameterController(EnumParameterControlEnumGenericFunction<TEnum> genericFunction): base(genericFunction)
		{
		}
	}
}
