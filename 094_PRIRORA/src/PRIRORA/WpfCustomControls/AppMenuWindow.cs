/*
 * Base class for windows that keeps every created instance in one static list, from construction
 * until the window closes. The list is used in three ways. It finds the window that is the
 * application's main window, it passes a view-selection change to every visible window, and, when
 * ProcessUtil.IsOnAConsole is true, it moves all satellite windows by the same offset whenever the
 * main window moves. Each window records its position from the moment it loads, so moves are
 * applied as deltas. Subclasses hook in by overriding the selection callback or the satellite
 * test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using PRIRORA.GUIUtils;
using PRIRORA.Severity;
using ProcessUtil = PRIRORA.UtilsLib.ProcessUtil;

namespace PRIRORA.WpfCustomControls
{
   public abstract class AppMenuWindow : Window
   {
      private static readonly SeverityTraceSource s_sTrace = new SeverityTraceSource("AppMenuWindow", System.Diagnostics.SourceLevels.Information);

      /// <summary>
      /// Created on load only when the option is enabled and null otherwise; the unload handler
      /// disposes it with a null-conditional call.
      /// </summary>
      private VanishMouseOnIdle _VanishMouseOnIdle;

      /// <summary>
      /// Last known Left/Top, used to turn each LocationChanged into a move offset.
      /// </summary>
      private Point _PreviousPosition;

      static AppMenuWindow()
      {
         CurrentCreatedWindows = new List<AppMenuWindow>();
      }

      public AppMenuWindow()
      {
         // Each instance joins the shared list here and leaves it in OnClosed.
         CurrentCreatedWindows.Add(this);
         
         Loaded += OnLoaded;
         Unloaded += OnUnloaded;
      }

      /// <summary>
      /// Shared by all windows, hidden ones included; the queries below filter it by visibility or
      /// role.
      /// </summary>
      private static List<AppMenuWindow> CurrentCreatedWindows { get; }

      public static AppMenuWindow MainWindow
      {
         // Null when no tracked window is the application's main window.
         get { return CurrentCreatedWindows.FirstOrDefault(w => w.IsMainWindow); }
      }

      public event EventHandler ParentAppSelectedForViewStateChanged;

      public bool IsMainWindow => Equals(Application.Current.MainWindow);

      public IEnumerable<AppMenuWindow> CurrentVisibleWindows()
      {
         return CurrentCreatedWindows.Where(nw => nw.IsVisible);
      }

      public IEnumerable<AppMenuWindow> AllOtherVisibleWindows()
      {
         return CurrentVisibleWindows().Where(IsOtherWindow);
      }

      /// <summary>
      /// Runs the callback and raises the event on each visible window, this one included, with
      /// this window as the sender.
      /// </summary>
      public void ApplicationViewSelectionStateChanged(bool selected, string appName)
      {
         foreach (AppMenuWindow nw in CurrentVisibleWindows())
         {
            nw.OnParentAppSelectedForView(selected);
            FreeGroup(nw, selected, appName);
         }
      }

      private void FreeGroup(AppMenuWindow nw, bool state, string name)
      {
         // Traces only when the event has subscribers, so windows with no listeners log nothing.
         if (nw.ParentAppSelectedForViewStateChanged != null)
         {
            s_sTrace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, $"Window state changing Window - {name} Selected - {state}");
         }
         nw.ParentAppSelectedForViewStateChanged?.Invoke(this, EventArgs.Empty);
      }

      protected virtual bool IsSatelliteWindow()
      {
         // By default, every window except the application's main window counts as a satellite.
         return !IsMainWindow;
      }

      protected virtual void OnParentAppSelectedForView(bool selectionState)
      { }

      protected override void OnClosed(EventArgs e)
      {
         // Removing the window here keeps it out of the main-window lookup, the visibility queries
         // and satellite moves.
         CurrentCreatedWindows.Remove(this);
         base.OnClosed(e);
      }

      protected override AutomationPeer OnCreateAutomationPeer()
      {
         return new CustomWindowAutomationPeer(this);
      }

      private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
      {
         _PreviousPosition = new Point
         {
            X = Left,
            Y = Top
         };

         if (Options.Options.UsesMouseVanishOnIdle)
         {
            _VanishMouseOnIdle = new VanishMouseOnIdle(this);
         }

         // Subscribed only after the starting position is recorded, so the first delta is measured
         // from the loaded position.
         LocationChanged += OnWindowLocationChanged;
      }

      private void OnUnloaded(object sender, RoutedEventArgs e)
      {
         _VanishMouseOnIdle?.Dispose();
      }

      private void OnWindowLocationChanged(object sender, EventArgs eventArgs)
      {
         if (IsMainWindow && ProcessUtil.IsOnAConsole)
         {
            // Example: the main window moves from (100, 50) to (130, 40), so each satellite moves
            // by (30, -10).
            MoveOtherWindows(Left - _PreviousPosition.X, Top - _PreviousPosition.Y);
         }

         // Updated on every move, by main or satellite windows alike, so the next delta starts
         // from here.
         _PreviousPosition = new Point
                             {
                                X = Left,
                                Y = Top
                             };
      }

      private void MoveOtherWindows(double xOffset, double yOffset)
      {
         foreach (AppMenuWindow window in CurrentCreatedWindows.Where(w => w.IsSatelliteWindow()))
         {
            // Skipped because an override of IsSatelliteWindow may count the calling window as a
            // satellite too.
            if (window.Equals(this))
            {
               continue;
            }

            window.Left += xOffset;
            window.Top += yOffset;
         }
      }

      /// <summary>
      /// Shifts satellites by the given offset the same way a main-window move does, but on demand
      /// from subclasses and without the console check.
      /// </summary>
      protected void ResetSatelliteWindowsPositions(double xOffset, double yOffset)
      {
         foreach (AppMenuWindow window in CurrentCreatedWindows.Where(w => w.IsSatelliteWindow()))
         {
            if (window.Equals(this))
            {
               continue;
            }

            window.Left += xOffset;
            window.Top += yOffset;
         }
      }

      private bool IsOtherWindow(AppMenuWindow nw)
      {
         return !nw.Equals(this);
      }
   }
}
