/*
 * Two-state enum: Disabled is 0 and Enabled is 1.
 */
namespace PRIRORA.AssignerLib {

	public enum FunctionEnableState {
		Disabled,
		Enabled
	}
}
