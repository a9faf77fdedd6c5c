/*
 * Declares channel allocation from an AllocationSpecifier, returning a bool result.
 */
namespace PRIRORA.SolraLor.Connections
{
	#region Abstract type: IAllocatesChannels
	public interface IAllocatesChannels {
		bool Allocate(AllocationSpecifier allocationSpecifier);
	}
	#endregion
}
