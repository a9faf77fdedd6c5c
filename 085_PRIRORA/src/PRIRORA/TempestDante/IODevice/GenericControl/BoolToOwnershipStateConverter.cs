using System;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.WelveZo.Ownership;

namespace PRIRORA.TempestDante.IODevice.GenericControl {
    /// <summary>
    /// Maps ownership to a bool switch. Only OwnedByMe reads as true, and true always maps back to
    /// OwnedByMe.
    /// </summary>
    public class BoolToOwnershipStateConverter : IConvertsBoolToEnum<OwnershipState>
    {
    private BoolToOwnershipStateConverter()
    {
    }

    public static readonly BoolToOwnershipStateConverter Instance = new BoolToOwnershipStateConverter();

    public bool ToBool(OwnershipState ownershipState)
    {
      switch (ownershipState)
      {
        case OwnershipState.NotOwned:
        // NotOwnable and OwnedBySomeoneElse both read as off, so writing back false yields NotOwned rather
        // than the original state.
        case OwnershipState.NotOwnable:
        case OwnershipState.OwnedBySomeoneElse:
          return false;

        case OwnershipState.OwnedByMe:
          return true;

        default:
          // Any value outside the four known states is rejected instead of being treated as false.
          throw new ArgumentOutOfRangeException("ownershipState");
      }
    }

    public OwnershipState ToEnum(bool status)
    {
      return status ? OwnershipState.OwnedByMe : OwnershipState.NotOwned;
    }
    }
}
