/*
 * Links a GenericFunction with a settable ParameterController reference. The generic form adds a
 * typed current value, a setter, and registration of an Action<T> handler for hardware updates.
 */
#region Using Directives

using PRIRORA.SolraLor.Parameters;
using PRIRORA.GenericFunctionLib;

#endregion

namespace PRIRORA.SolraLor.GenericControl
{
	public interface IParameterControllerFunction
	{
		GenericFunction GenericFunction { get; }
		ParameterController ParameterController { get; set; }
	} // interface IParameterControllerFunction

    public interface IParameterControllerFunction<T> : IParameterControllerFunction
	{
		T CurrentValue { get; }

		void SetValue(T value);
		void SetUpdateHardwareHandler(System.Action<T> handler);
    }
}
