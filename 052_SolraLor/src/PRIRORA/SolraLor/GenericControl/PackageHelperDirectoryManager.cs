/*
 * Holds an integer meter parameter with starting value -1, a DomainStackDirectoryManager assigner,
 * no storage, no grouping and no hardware work. SetValue also copies the value into the assigner's
 * BuildDatabase, which re-prepares the meter only when the value changes.
 */
using PRIRORA.UtilsLib;
using PRIRORA.GenericFunctionLib;
using JetBrains.Annotations;
using PRIRORA.NetworkTypes;

namespace PRIRORA.SolraLor.GenericControl
{
#pragma warning disable 1591
	internal sealed class PackageHelperDirectoryManager :
#pragma warning restore 1591
		ParameterControlIntRealGenericFunction
	{
		public PackageHelperDirectoryManager(FunctionId captionID)
			: base(-1)
		{
			SetFunctions(
				new DomainStackDirectoryManager(
					captionID,
					this),
				new NoGenericStorage(this),
				new NoGenericGrouping(this));
		}

		public DomainStackDirectoryManager ExitOutline =>
			GenericAssignerFunction as DomainStackDirectoryManager;

		protected override void UpdateHardware()
		{
			// no hardware to update
		}

		public override void SetValue(int value)
		{
			base.SetValue(value);
			ExitOutline.BuildDatabase = value;
		}
	}
}
