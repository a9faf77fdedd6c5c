using System;
using System.ComponentModel.Composition;
using PRIRORA.WelveZo.Ownership;

namespace TempestDante.IODevice.GenericControl {
    internal static class ProjectDictionary {
        /// <summary>
        /// Entries are padded so the first, short form is four characters for every state.
        /// </summary>
        private static readonly string[] ownedNames = { "Own ", "Own" };
        private static readonly string[] takingNames = { "Take", "Take" };
        private static readonly string[] releasingNames = { "Rel ", "Release" };

        /// <summary>
        /// An unknown state is shown with the owned labels.
        /// </summary>
        private static readonly string[] unknownNames = ownedNames;

        /// <summary>
        /// Gets the current set of names for this state, first is invariant form, the other is a fully expanded form
        /// </summary>
        public static string[] FreeAssembly(this OwnershipState state) {
            // Each array holds the short form first and the full form second, so callers index 0
            // or 1.
            switch (state) {
                case OwnershipState.Unknown:
                    return unknownNames;
                case OwnershipState.Owned:
                    return ownedNames;
                case OwnershipState.Taking:
                    return takingNames;
                case OwnershipState.Releasing:
                    return releasingNames;
                default:
                    // Thrown for any OwnershipState value added later that has no label pair here.
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
