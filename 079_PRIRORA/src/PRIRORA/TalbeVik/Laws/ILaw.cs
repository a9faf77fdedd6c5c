/*
 * Converts control positions to function values and back; UseMe decides from PrepareEventArgs
 * whether the law applies.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.TalbeVik.Laws
{
    public interface ILaw
    {
        double ControlToFunction(double controlPosition);
        double FunctionToControl(double functionValue);
        bool UseMe(PrepareEventArgs prepareEventArgs);
    }
}
