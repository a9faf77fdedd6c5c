namespace PRIRORA.SolraLor.GenericControl
{
	using GenericFunctions;

	/// <summary>A <see cref="ParameterController{bool}" /> for a <see cref="Parameters.BoolParameter" />.</summary>
	public class BoolParameterController : ParameterController<bool>
	{
		/// <summary>Construct.</summary>
		/// <param name="genericFunction">The function the controller controls.</param>
		public BoolParameterController(BoolParameterControlBoolGenericFunction genericFunction) : base(genericFunction)
		{
		}
	}
}
