/*
 * Integer parameter controller built around an ActionResolver, adding nothing to its base.
 */
namespace SolraLor.GenericControl
{
    using PRIRORA.SolraLor.GenericControl;
    using PRIRORA.GenericFunctionLib;
    using PRIRORA.NetworkTypes;

    internal class Form : ParameterController<int>
    {
        public Form(ActionResolver activePath)
            : base(activePath)
        {
        }
    }
}
