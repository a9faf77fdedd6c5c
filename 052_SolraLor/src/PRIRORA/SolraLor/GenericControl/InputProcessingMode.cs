namespace PRIRORA.SolraLor.GenericControl
{
	/// <summary>
	/// Says where input processing happens: nowhere, in the parameter, or in the function.
	/// </summary>
	public enum InputProcessingMode
	{
		/// <summary>
		/// No processing is performed
		/// </summary>
		None,
		/// <summary>
		/// Processing is performed by the parameter
		/// </summary>
		FromParameter,
		/// <summary>
		/// Processing is performed by the Function
		/// </summary>
		FromFunction,
	}
}
