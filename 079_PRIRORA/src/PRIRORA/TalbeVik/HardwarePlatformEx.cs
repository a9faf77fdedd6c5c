namespace PRIRORA.TalbeVik
{
   /// <summary>
   /// Set of extension methods to HardwarePlatform.
   /// </summary>
   public static class HardwarePlatformEx
   {
      /// <summary>
      /// Returns true if this platform is a "stand-alone" and not tied to a heart-and-lung machine
      /// </summary>
      public static bool IsEmbedded(this HardwarePlatform hardwarePlatform)
      {
         // Only these two platforms count as stand-alone; any other value, including ones added
         // later, returns false.
         return (hardwarePlatform == HardwarePlatform.TempestConsole || hardwarePlatform == HardwarePlatform.TempestMeterBridge);
      }
   }
}
