namespace PRIRORA.SolraLor.GenericControl
{
	using NetworkTypes;
	using Parameters;
	using PRIRORA.UtilsLib;

	/// <summary>A <see cref="ParameterController{double}" /> for controlling gain (double).</summary>
	public class GainParameterController: ParameterController<double>
	{
		private readonly GainParameterControlRealGenericFunction function;

		/// <summary>CTOR.</summary>
		/// <param name="function">The function whose settings we control.</param>
		public GainParameterController(GainParameterControlRealGenericFunction function): base(function)
		{
			this.function = function;
		}

		/// <summary>Invoked when the attached <see cref="Parameter"/> has changed.</summary>
		protected override void HandleParameterChanged()
		{
			base.HandleParameterChanged();
			UpdateGainRange();
		}

		private void UpdateGainRange()
		{
			var o = Parameter as GainParameter;
			// Any parameter that is not a GainParameter, including null, clears the range.
			function.GainRange = o != null ? o.Range : null;
		}
	}
}
