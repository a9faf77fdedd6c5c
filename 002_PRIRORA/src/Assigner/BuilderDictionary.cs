/*
 * Defines a function with no id and no input or output validation that displays as a terminal and
 * ignores incoming values. After the base collation runs, it calls ResetTouch on PrepareData.
 */
namespace Assigner
{
    using PRIRORA.AssignerLib;
    using PRIRORA.NetworkTypes;

    internal class BuilderDictionary : AssignerFunction
    {
        internal BuilderDictionary() : base(CommonFunctionIds.NoFunctionId, DisplayAs.Terminal, null, InputValidity.NoInputValidation, OutputValidity.NoOutputValidation)
        {
        }

        protected internal override void Input(ValueEventArgs args) {}

        protected override void CollatePrepareData()
        {
            base.CollatePrepareData();
            ResetTouch(PrepareData);
        }
    }
}
