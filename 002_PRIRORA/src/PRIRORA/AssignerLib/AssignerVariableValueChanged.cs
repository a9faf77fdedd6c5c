/*
 * Declares a generic callback type that takes a variable's name and its new value.
 */
namespace PRIRORA.AssignerLib {
	public delegate void AssignerVariableValueChanged<T>(string name, T value);
}
