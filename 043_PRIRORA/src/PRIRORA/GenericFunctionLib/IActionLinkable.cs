/*
 * Exposes a settable, nullable partner assigner function for action linking.
 */
namespace PRIRORA.GenericFunctionLib {
	public interface IActionLinkable {
		GenericAssignerFunction? LinkedPartner { get; set; }
	}
}
