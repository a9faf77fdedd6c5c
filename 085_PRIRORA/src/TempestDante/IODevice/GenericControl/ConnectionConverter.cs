/*
 * Maps each OwnershipState to a two-entry label array for display; any other enum value throws
 * ArgumentOutOfRangeException.
 */
namespace TempestDante.IODevice.GenericControl;

using PRIRORA.IODevice.GenericControl;
using PRIRORA.TempestDante.PriroraVendor;
using PRIRORA.WelveZo.Ownership;

internal static class ConnectionConverter {
	private static readonly string[] ownLabels = new string[] { @"Own ", @"Own" };
	private static readonly string[] takeLabels = new string[] { @"Take", @"Take" };
	private static readonly string[] releaseLabels = new string[] { @"Rel ", @"Release" };
	/// <summary>
	/// This is the very same array object as ownLabels, so Unowned and Ours both return one shared
	/// instance.
	/// </summary>
	private static readonly string[] unownedLabels = ownLabels;

	/// <summary>
	/// The stored arrays are returned without copying, so every caller receives the same instances.
	/// </summary>
	public static string[] PrintEditor(this OwnershipState state) {
		switch (state) {
			case OwnershipState.Unowned: return unownedLabels;
			case OwnershipState.Ours: return ownLabels;
			case OwnershipState.Unknown: return takeLabels;
			case OwnershipState.Theirs: return releaseLabels;
			default: throw new ArgumentOutOfRangeException();
		}
	}
}
