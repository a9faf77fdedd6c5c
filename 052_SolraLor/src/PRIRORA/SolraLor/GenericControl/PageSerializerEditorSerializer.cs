#region Using Directives
using PRIRORA.NetworkTypes;
using PRIRORA.GenericFunctionLib;
#endregion

namespace PRIRORA.SolraLor.GenericControl
{
// ReSharper disable InconsistentNaming
    internal sealed class PageSerializerEditorSerializer : ParameterControlIntRealGenericFunction
    // ReSharper Restore InconsistentNaming
    {
        /// <summary>
        /// Integer parameter starting at -1 with the full int range allowed; it has no storage and
        /// no grouping.
        /// </summary>
        public PageSerializerEditorSerializer(FunctionId parentUri)
	        : base(-1, int.MinValue, int.MaxValue)
        {
            SetFunctions(
// ReSharper disable UnitTestsUnbypassedProductionField
                  new ConnectionSiteEditorSerializer(parentUri, this) // Assigner
                , new NoGenericStorage(this) // Storage
                , new NoGenericGrouping(this)); // Grouping
// ReSharper restore UnitTestsUnbypassedProductionField
        }

        public ConnectionSiteEditorSerializer SortNetwork
        {
            get{ return GenericAssignerFunction as ConnectionSiteEditorSerializer; }
        }

        /// <summary>
        /// Nothing is driven in hardware; the value only feeds the meter assigner.
        /// </summary>
        protected override void UpdateHardware()
        {
        }

        /// <summary>
        /// The base value is set first, then the assigner's meter number is kept equal to it.
        /// </summary>
        public override void SetValue(int value)
        {
            // Call base class
            base.SetValue(value);

			// Now update the meter number of the assigner
            SortNetwork.CleanControl = value;
        }
    }
}
