using System.Windows;

namespace PRIRORA.VirtualKeyboard
{
    public class FigureButton : CommonButton
    {
        /// <summary>
        /// The static constructor runs once per type, before the first instance is created.
        /// </summary>
        static FigureButton()
        {
            //This override makes FigureButton use its own default style instead of the base control's style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FigureButton),
                new FrameworkPropertyMetadata(typeof(FigureButton)));
        }
    }
}
