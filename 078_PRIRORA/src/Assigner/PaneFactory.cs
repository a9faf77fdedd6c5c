using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.Assigner
{
    /// <summary>
    /// Placeholder function with no function id, invalid on both input and output, which ignores
    /// all input.
    /// </summary>
    internal class PaneFactory : AssignerFunction
    {
        internal PaneFactory()
            : base(CommonFunctionIds.NoFunctionId, DisplayAs.Integer, inputValid: InputValidity.Invalid,
                outputValid: OutputValidity.Invalid)
        {
        }

        protected internal override void Input(ValueEventArgs e)
        {
        }

        protected override void CollatePrepareData()
        {
            base.CollatePrepareData();

            // so you don't get left over touches from nodes that have gone offline
            ResetTouch(PrepareData);
        }
    }
}
