/*
 * Builds the analogue gain parameter from an ActivatorTokenDirectoryManager assigner, master/slave
 * linking and storage chosen by the given AutoSection. AutoSection.DomainsOnly gets no storage.
 * Any other section gets offset real snapshot storage for that section.
 */
using JetBrains.Annotations;
using PRIRORA.TempestUtils;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.SolraLor.GenericControl
{
#pragma warning disable 1591
	internal sealed class DomainTypeDirectoryManager :
#pragma warning restore 1591
		GainParameterControlRealGenericFunction
	{
		private const double captionAvailableAndfirstAddress = 0.5;

		public DomainTypeDirectoryManager(
			FunctionId captionID,
			AutoSection firstAddress)
			: base(0)
		{
			SetFunctions(
				new ActivatorTokenDirectoryManager(
					captionID,
					DisplayAs.FunctionNameAndValueAndSuffixAndBorder,
					urlDisposed,
					this,
					captionAvailableAndfirstAddress),
				FindPciture(firstAddress),
				ClearNode());
		}

		private static readonly string[] urlDisposed = new[]
		{
			"Gain",
			"Analogue Gain"
		};

		/// <summary>
		/// The parameter named captionID here is the AutoSection received as firstAddress, not a
		/// function id.
		/// </summary>
		private GenericStorage FindPciture(AutoSection captionID)
		{
			if (captionID == AutoSection.DomainsOnly)
			{
				return new NoGenericStorage(this);
			}
			else
			{
				return new OffsetRealSnapshotStorageGenericStorage(this, captionID, false);
			}
		}

		private LinkToMasterSlaveGenericGrouping ClearNode()
		{
			return new LinkToMasterSlaveGenericGrouping(this);
		}
	}
}
