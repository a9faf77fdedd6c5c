/*
 * Maps each OwnershipState to switch legends: NotOwned and NotOwnable give Own, OwnedBySomeoneElse
 * gives Take, OwnedByMe gives Release, and any other value throws. The shared static arrays are
 * returned directly, so a caller that edits one changes it for every later caller.
 */
using System;
using PRIRORA.WelveZo.Ownership;

namespace TempestDante.IODevice.GenericControl
{
    internal static class OwnershipStateExtensions
    {
        /// <summary>
        /// Each pair is a four-character short form followed by a longer form.
        /// </summary>
        private static readonly string[] ownLegends = {"Own ", "Own"};
        private static readonly string[] takeLegends = {"Take", "Take"};
        private static readonly string[] releaseLegends = {"Rel ", "Release"};
        /// <summary>
        /// NotOwnable shows the same legends as NotOwned.
        /// </summary>
        private static readonly string[] unknownLegends = ownLegends;

        public static string[] ToLegends(this OwnershipState state)
        {
            switch (state)
            {
                case OwnershipState.NotOwnable: return unknownLegends;
                case OwnershipState.NotOwned: return ownLegends;
                case OwnershipState.OwnedBySomeoneElse: return takeLegends;
                case OwnershipState.OwnedByMe: return releaseLegends;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
