using PRIRORA.UtilsLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.SolraLor.GenericControl.GenericFunctions
{
	/// <summary>
	///     <para>Provides a pulse: once the hardware has been updated with a true value,
	///     the value is set back to false.</para>
	/// </summary>
	public class PulseParameterControlBoolGenericFunction : ParameterControlBoolGenericFunction
	{
		public PulseParameterControlBoolGenericFunction( FunctionId functionId, string[] legends,
		                                                 AutoSection autoSection, bool defaultValue = false )
			: base( functionId, legends, autoSection, defaultValue )
		{
		}

		/// <summary>
		/// Clearing passes false and 0 to SetValue. Because of the true check, the reset's own
		/// update does not loop again.
		/// </summary>
		protected override void UpdateHardware()
		{
			// Update the hardware normally.
			base.UpdateHardware();

			// Set the control back to false.
			if( CurrentBoolValue.BoolValue )
				SetValue( BoolValueEventArgs.False , false, 0 );
		}
	}
}
