/*
 * A Led whose default style key is its own type, so the theme supplies a BarLed style; it adds no
 * behaviour.
 */
using System.Windows;

namespace PRIRORA.WpfCustomControls
{
   public class BarLed : Led
   {
      static BarLed()
      {
         FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(BarLed),
            new FrameworkPropertyMetadata(typeof(BarLed)));
      }

      public BarLed()
         : base()
      { }
   }
}
