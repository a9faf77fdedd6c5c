/*
 * Enumerates labelling system identifiers, with Unknown as the zero default.
 */
namespace PRIRORA.SolraLor.Labelling
{
    public enum LabellingSystemId
    {
        Unknown = 0,

        TslUmd = 1,

        TestSystem = 2
    }
}
