using System;
using PRIRORA.WelveZo.Ownership;

namespace TempestDante.IODevice.GenericControl
{
    /// <summary>
    /// Maps ownership states to button legends; each array holds a short and a long form.
    /// </summary>
    internal static class OwnershipStateExtensions
    {
        private static readonly string[] ownLegends = {"Own ", "Own"};
        private static readonly string[] takeLegends = {"Take", "Take"};
        private static readonly string[] releaseLegends = {"Rel ", "Release"};
        /// <summary>
        /// Unknown shows the same legends as Unassigned.
        /// </summary>
        private static readonly string[] unknownLegends = ownLegends;

        public static string[] ToLegends(this OwnershipState state)
        {
            switch (state)
            {
                case OwnershipState.Unknown: return unknownLegends;
                case OwnershipState.Unassigned: return ownLegends;
                case OwnershipState.Assigned: return takeLegends;
                case OwnershipState.OwnedDifferingLocal: return releaseLegends;
                default:
                    // A state with no mapping throws instead of showing a blank legend.
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
