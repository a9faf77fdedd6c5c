/*
 * A popup that closes itself when the main application window moves or raises its view-selection
 * change event. It looks up the main window only when ProcessUtil.IsOnAConsole is true. It
 * subscribes to both events when it opens and unsubscribes when it closes, so with no main window
 * found it acts like a plain Popup.
 */
using System;
using System.Windows.Automation.Peers;
using System.Windows.Controls.Primitives;
using PRIRORA.GUIUtils;
using ProcessUtil = PRIRORA.UtilsLib.ProcessUtil;

namespace PRIRORA.WpfCustomControls
{
   public class AppMenuWindowPopup : Popup
   {
      private AppMenuWindow _MainWindow;
      
      public AppMenuWindowPopup()
         : base()
      {}      

      protected override void OnOpened(EventArgs e)
      {
         // Resolved before subscribing, so the handlers attach to whichever window is main when
         // the popup opens.
         PopulateMainWindow();
         base.OnOpened(e);

         if (_MainWindow != null)
         {
            _MainWindow.ParentAppSelectedForViewStateChanged += ParentAppSelectedForViewStateChanged;
            _MainWindow.LocationChanged += MainWindowOnLocationChanged;
         }
      }

      private void PopulateMainWindow()
      {
         if (ProcessUtil.IsOnAConsole)
         {
            _MainWindow = AppMenuWindow.MainWindow;
         }
      }

      protected override void OnClosed(EventArgs e)
      {
         base.OnClosed(e);

         if (_MainWindow != null)
         {
            _MainWindow.LocationChanged -= MainWindowOnLocationChanged;
            _MainWindow.ParentAppSelectedForViewStateChanged -= ParentAppSelectedForViewStateChanged;
         }
      }

      private void ParentAppSelectedForViewStateChanged(object sender, EventArgs eventArgs)
      {
         // Setting IsOpen to false closes the popup, which runs OnClosed and removes both
         // handlers.
         if (IsOpen)
         {
         IsOpen = false;
         }
      }

      private void MainWindowOnLocationChanged(object sender, EventArgs eventArgs)
      {
         if (IsOpen)
         {
            IsOpen = false;
         }
      }      
   }
}
