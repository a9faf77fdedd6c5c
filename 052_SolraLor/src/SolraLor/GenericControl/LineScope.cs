/*
 * Analogue gain function starting at 0.0. Its offset-aware DomainScope knob uses the 0.5 argument.
 * Storage depends on the AutoSection, and grouping is master/slave.
 */
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;



namespace SolraLor.GenericControl
{
	sealed class LineScope : GainParameterControlRealGenericFunction
	{
		public LineScope(FunctionId currentKeywords, AutoSection activeUserData)
			: base(0.0)
		{
			SetFunctions(new DomainScope(currentKeywords, DisplayAs.DecibelKnob, propStoreCache, this, 0.5), BatchBuildDomain(activeUserData), ResolveVector());
		}

		/// <summary>
		/// AutoSection.None means nothing is stored. Any other section gets offset snapshot storage
		/// for that section, with the flag false.
		/// </summary>
		GenericStorage BatchBuildDomain(AutoSection currentKeywords)
		{
			if (currentKeywords == AutoSection.None)
			{
				return new NoGenericStorage(this);
			}
			return new OffsetRealSnapshotStorageGenericStorage(this, currentKeywords, new bool?(false));
		}

		LinkToMasterSlaveGenericGrouping ResolveVector()
		{
			return new LinkToMasterSlaveGenericGrouping(this);
		}

		const double windowMap = 0.5;

		static readonly string[] propStoreCache = new string[]
		{
			"Gain",
			"Analogue Gain"
		};
	}
}
