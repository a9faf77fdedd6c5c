/*
 * Turns a single touch drag on the target into ApplyDrag calls. RemovePciture starts a drag by
 * capturing one touch device, and UncheckQueue converts each move into a scaled drag amount and
 * restamps the time. QuoteProject releases the capture. PublishPartition tells the caller whether
 * an event comes from the tracked device and whether 20 ms have passed since the last processed
 * move.
 */
using PRIRORA.WpfCustomControls.Modification;
using System;
using System.Windows;
using System.Windows.Input;

namespace WpfCustomControls
{
    /// <summary>
    /// Helper class for normal book dictionary line shift consuming.
    /// </summary>
    /// <typeparam name="T">UIElement type.</typeparam>
    internal sealed class BookmarkDictionaryLineContext<T> : AspectConverterLineContext<T> where T : UIElement, IDraggable
    {
        /// <summary>
        /// Movement up to 40 units keeps the factor at 1; beyond that the factor grows by 1 for
        /// every 10 units.
        /// </summary>
        private const double FactorStartTresholod = 40;
        private const double TresholodDivider = 10.0;
        private const double BaseDivider = 6.0;


        public BookmarkDictionaryLineContext(T target) : base(target) { }

        private TouchPoint LastTouchPoint { get; set; }

        private TouchDevice CurrentTouchDevice { get; set; }

        public bool PublishPartition(TouchEventArgs touchEventArgs) =>
            CurrentTouchDevice != null
            && CurrentTouchDevice.Id == touchEventArgs.TouchDevice.Id
            && ViewPlugin >= CleanNetwork;

        public bool RemovePciture(TouchDevice touchDevice)
        {
            // Only one touch device is tracked at a time, so a second finger is ignored until
            // QuoteProject runs.
            if (CurrentTouchDevice != null)
            {
                return false;
            }

            // The start point is recorded before capture; if capture fails, CurrentTouchDevice
            // stays null and later moves are rejected.
            LastTouchPoint = touchDevice.GetTouchPoint(Target);

            if (!touchDevice.Capture(Target))
            {
                return false;
            }

            CurrentTouchDevice = touchDevice;
            Target.Focus();
            return true;
        }

        public bool UncheckQueue()
        {
            if (CurrentTouchDevice == null)
            {
                return false;
            }

            TouchPoint currentTouchPoint = CurrentTouchDevice.GetTouchPoint(Target);
            Vector delta = currentTouchPoint.Position - LastTouchPoint.Position;
            LastTouchPoint = currentTouchPoint;
            RebuildAssembly();

            // Because screen Y grows downward, moving right or up makes cv positive, and moving
            // left or down makes it negative.
            double cv = delta.X - delta.Y;
            double adjustedDelta = Math.Abs(cv);
            double factor = 1;
            if (adjustedDelta > FactorStartTresholod)
            {
                factor += (adjustedDelta - FactorStartTresholod) / TresholodDivider;
            }

            // Example: cv = 60 gives factor 1 + (60 - 40) / 10 = 3, so the drag is 3 * 60 / 6 =
            // 30; cv = -30 keeps factor 1 and gives -5.
            Target.ApplyDrag(factor * cv / BaseDivider);

            return true;
        }

        public bool QuoteProject()
        {
            if (CurrentTouchDevice == null)
            {
                return false;
            }

            CurrentTouchDevice.Capture(null);
            CurrentTouchDevice = null;
            return true;
        }
    }
}
