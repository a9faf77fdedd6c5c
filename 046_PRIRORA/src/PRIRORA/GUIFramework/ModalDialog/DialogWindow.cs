/*
 * Base window for dialogs. When the options enable it, it attaches a VanishMouseOnIdle helper on
 * load and disposes of it on unload.
 */
using System.Windows;
using PRIRORA.Options;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.GUIFramework.ModalDialog
{
    public class DialogWindow : Window
    {
        private VanishMouseOnIdle m_vanishMouseOnIdle;

        protected DialogWindow()
        {
            this.Loaded += OnLoaded;
            this.Unloaded += OnUnloaded;
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // Null-conditional because the helper exists only if the option was on when the window
            // loaded.
            m_vanishMouseOnIdle?.Dispose();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (Options.Options.UsesMouseVanishOnIdle)
            {
                m_vanishMouseOnIdle = new VanishMouseOnIdle(this);
            }
        }
    }
}
