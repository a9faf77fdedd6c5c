/*
 * Contract for two-way conversion between control positions and function values, plus an
 * applicability check.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.DisplayUtils.Laws
{
    public interface ILaw
    {
        double ControlToFunction(double controlPosition);
        double FunctionToControl(double functionValue);

        bool UseMe(PrepareEventArgs prepareEventArgs);
    }
}
