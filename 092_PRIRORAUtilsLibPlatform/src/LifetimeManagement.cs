/*
 * Turns Windows system notifications into four static events (suspend, resume, session lock and
 * unlock) and tracks whether the user session is ending. The static constructor subscribes to
 * SystemEvents once, on first use of the type. The private handlers translate each notification
 * into the matching event with a null sender and empty arguments. Subscribing to the public events
 * is lock-free. SessionIsEnding combines a flag set by the session-ending handler with a query to
 * User32.
 */
using System;
using Microsoft.Win32;
using PRIRORA.UtilsLib;
using System.Runtime.InteropServices;
using System.Threading;

namespace PRIRORA.UtilsLib.Platform
{
   public static class LifetimeManagement
   {
      /// <summary>
      /// Backing delegates for the events; null means no subscribers, and each is replaced as a
      /// whole rather than changed in place.
      /// </summary>
      private static EventHandler onSuspend;
      private static EventHandler onResume;
      private static EventHandler onLock;
      private static EventHandler onUnlock;

      public static event EventHandler OnSuspend
      {
         add
         {
            EventHandler start, prev;
            prev = onSuspend;
            // Compare-and-swap loop: the combined delegate is stored only if onSuspend still
            // equals the value it was built from. If another thread subscribed in between,
            // CompareExchange returns that newer list, which differs from start, so the loop
            // rebuilds from it and no subscriber is lost. The other add and remove accessors
            // follow the same pattern.
            do
            {
               start = prev;
               var updated = (EventHandler)Delegate.Combine(start, value);
               prev = Interlocked.CompareExchange(ref onSuspend, updated, start);
            } while (prev != start);
         }
         remove
         {
            EventHandler start, prev;
            prev = onSuspend;
            do
            {
               start = prev;
               // Removing a handler that was never added leaves the list unchanged, and removing
               // the last one sets the field back to null.
               var updated = (EventHandler)Delegate.Remove(start, value);
               prev = Interlocked.CompareExchange(ref onSuspend, updated, start);
            } while (prev != start);
         }
      }
      public static event EventHandler OnResume
      {
         add
         {
            EventHandler start, prev;
            prev = onResume;
            do
            {
               start = prev;
               var updated = (EventHandler)Delegate.Combine(start, value);
               prev = Interlocked.CompareExchange(ref onResume, updated, start);
            } while (prev != start);
         }
         remove
         {
            EventHandler start, prev;
            prev = onResume;
            do
            {
               start = prev;
               var updated = (EventHandler)Delegate.Remove(start, value);
               prev = Interlocked.CompareExchange(ref onResume, updated, start);
            } while (prev != start);
         }
      }
      public static event EventHandler OnLock
      {
         add
         {
            EventHandler start, prev;
            prev = onLock;
            do
            {
               start = prev;
               var updated = (EventHandler)Delegate.Combine(start, value);
               prev = Interlocked.CompareExchange(ref onLock, updated, start);
            } while (prev != start);
         }
         remove
         {
            EventHandler start, prev;
            prev = onLock;
            do
            {
               start = prev;
               var updated = (EventHandler)Delegate.Remove(start, value);
               prev = Interlocked.CompareExchange(ref onLock, updated, start);
            } while (prev != start);
         }
      }
      public static event EventHandler OnUnlock
      {
         add
         {
            EventHandler start, prev;
            prev = onUnlock;
            do
            {
               start = prev;
               var updated = (EventHandler)Delegate.Combine(start, value);
               prev = Interlocked.CompareExchange(ref onUnlock, updated, start);
            } while (prev != start);
         }
         remove
         {
            EventHandler start, prev;
            prev = onUnlock;
            do
            {
               start = prev;
               var updated = (EventHandler)Delegate.Remove(start, value);
               prev = Interlocked.CompareExchange(ref onUnlock, updated, start);
            } while (prev != start);
         }
      }

      static LifetimeManagement()
      {
         try
         {
            // A failure to subscribe is only written to the console; the type still initialises,
            // but the events then never fire.
            SystemEvents.PowerModeChanged += OnPowerModeIsChanged;
            SystemEvents.SessionSwitch += OnSessionSwitched;
            SystemEvents.SessionEnding += OnSessionEnding;
         }
         catch (Exception)
         {
            Console.WriteLine($"LifetimeManagement: Failed to subscribe to {nameof(SystemEvents)}.");
         }
      }

      private static void OnPowerModeIsChanged(object sender, PowerModeChangedEventArgs e)
      {
         // Power modes other than Resume and Suspend raise nothing.
         switch (e.Mode)
         {
            case PowerModes.Resume:
               // The null-conditional call reads the field once, so a concurrent unsubscribe
               // cannot leave it invoking null.
               onResume?.Invoke(null, EventArgs.Empty);
               break;
            case PowerModes.Suspend:
               onSuspend?.Invoke(null, EventArgs.Empty);
               break;
         }
      }

      private static void OnSessionSwitched(object sender, SessionSwitchEventArgs e)
      {
         switch (e.Reason)
         {
            case SessionSwitchReason.SessionLock:
               onLock?.Invoke(null, EventArgs.Empty);
               break;
            case SessionSwitchReason.SessionUnlock:
               onUnlock?.Invoke(null, EventArgs.Empty);
               break;
         }
      }

      private static void OnSessionEnding(object sender, SessionEndingEventArgs e)
      {
         // this handler when executing seems to prematurely finish this process, so use this trick to observe & react.
         sessionEnding = true;
         // After this, later SessionEnding notifications no longer reach this handler.
         SystemEvents.SessionEnding -= OnSessionEnding;
         PRIRORA.UtilsLib.LifetimeManagement.InformShuttingDown(ShutdownSource.SystemEvent);
      }

      public static bool SessionIsEnding
      {
         get
         {
            // A nonzero result from this system metric also counts as ending, so the property can
            // report true even when the handler has not run.
            var resultTmp = NativeMethods.GetSystemMetrics(0x2000) != 0;
            return sessionEnding || resultTmp;
         }
      }

      static class NativeMethods
      {
         [DllImport("User32.dll")]
         internal static extern int GetSystemMetrics(int nIndex);
      }

      private static bool sessionEnding = false;
   }
}
