using PRIRORA.NetworkTypes;

namespace PRIRORA.UIFramework.Assigner
{
    /// <summary>
    /// The source an LED view follows: whether it is lit and in which colour.
    /// </summary>
    public interface IHasBoolLedStateAndMainColour
    {
        bool BoolLedState { get; }

        LedColourType MainColour { get; }
    }
}
