/*
 * Maps SyncSource values to short labels for display. Values without a case show their enum
 * identifier.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.DisplayUtils
{
    public static class SyncSourceNames
    {
        public static string FullDisplayName(this SyncSource syncSource)
        {
            switch (syncSource)
            {
                // Internal is abbreviated to "Int", while the others keep their full names, with
                // Madi shown in capitals as "MADI".
                case (SyncSource.Internal): return "Int";
                case (SyncSource.Word): return "Word";
                case (SyncSource.AES): return "AES";
                case (SyncSource.PAL): return "PAL";
                case (SyncSource.NTSC): return "NTSC";
                case (SyncSource.Madi): return "MADI";
                case (SyncSource.Blacklight): return "Blacklight";
                default: return syncSource.ToString();
            }
        }
    }
}
