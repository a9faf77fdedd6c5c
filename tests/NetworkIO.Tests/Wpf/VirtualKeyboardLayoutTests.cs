using System.Windows.Input;
using PRIRORA.VirtualKeyboard;
using Xunit;

namespace NetworkIO.Tests.Wpf
{
    /// <summary>The on-screen keyboard's layout turns a pressed key (with its modifiers) into the text typed.</summary>
    public class VirtualKeyboardLayoutTests
    {
        [Fact]
        public void KeyPressesTypeTheirCharactersAndBack()
        {
            var layout = KeyboardLayout.Instance;
            var typed = "";
            foreach (var c in "a-b_(x)?")
            {
                var press = layout.GetKeyGestureForChar(c);
                typed += press == null ? c.ToString() : layout.GetInputForGesture(press);
            }

            Assert.Equal("a-b_(x)?", typed);
            Assert.Equal("/", layout.GetInputForGesture(new KeyPressInfo(Key.Oem2)));
            Assert.Equal("?", layout.GetInputForGesture(new KeyPressInfo(Key.Oem2, ModifierKeys.Shift)));
            Assert.Equal("", layout.GetInputForGesture(new KeyPressInfo(Key.F1)));
        }
    }
}
