using System.Runtime.InteropServices;

namespace PRIRORA.Utils.NativeInterop.Win32
{
   /// <summary>
   /// User32.dll calls used by the touch and mouse controls.
   /// </summary>
   public static class User32
   {
      /// <summary>
      /// The system double-click time in milliseconds.
      /// </summary>
      [DllImport("User32.dll")]
      public static extern uint GetDoubleClickTime();
   }
}
