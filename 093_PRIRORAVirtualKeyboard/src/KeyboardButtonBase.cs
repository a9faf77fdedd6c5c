/*
 * Ties each click of a keyboard button to SendKey, which each concrete button implements to
 * deliver its own key.
 */
using System.Windows;
using System.Windows.Controls;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.VirtualKeyboard
{
    public abstract class KeyboardButtonBase : PriroraButton
    {
        public abstract void SendKey();

        protected KeyboardButtonBase()
        {
            Click += (sender, args) => SendKey();
        }
    }
}
