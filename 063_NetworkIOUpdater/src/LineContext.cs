using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;

namespace NetworkIOUpdater
{
	internal sealed class LineContext : IProvidesFunctionsLocation
	{
		public LineContext()
		{
		}

		/// <summary>
		/// Every function id maps to Here, whatever is passed.
		/// </summary>
		public AssignerFunctionLocation GetFunctionsLocation(FunctionId functionId)
		{
			return AssignerFunctionLocation.Here;
		}
	}
}
