/*
 * Packs a Version's Major into the high 16 bits and Minor into the low 16 bits of one word, and
 * rebuilds a two-part Version from such a word.
 */
using System;

namespace PRIRORA.WelveZo.Implementation
{
	static class  ComponentResolver
	{
        public static UInt32  SplitToolbox(this Version  version)
        {
            // Example: 1.2 gives 0x00010002; Build and Revision are dropped.
            return ((UInt32)version.Major << 16 | (UInt32)version.Minor);
        }
        
        public static Version  SplitClient(UInt32  packedVersion)
        {
            return new Version(HighWord(packedVersion), LowWord(packedVersion));
        }
        
        #region Private members
        
        private static UInt16  LowWord(UInt32  value)
        {
            return ((UInt16)(value & 0x0000FFFF));
        }
        
        private static UInt16  HighWord(UInt32  value)
        {
            return ((UInt16)(value >> 16));
        }
        
        #endregion
    }
}
