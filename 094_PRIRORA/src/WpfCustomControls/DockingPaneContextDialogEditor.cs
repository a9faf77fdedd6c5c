using System.Diagnostics;
using PRIRORA.WpfCustomControls.Modification;

namespace WpfCustomControls
{
    using System;
    using System.Windows;

    /// <inheritdoc/>
    internal abstract class DockingPaneContextDialogEditor<TDraggable> : IDisposable
        where TDraggable : UIElement, IDraggable
    {
        private TDraggable target;
        private long timeOfLastUpdateInTicks;

        protected DockingPaneContextDialogEditor(TDraggable draggable)
        {
            Target = draggable;
            // The timestamp starts at construction, so the first update must wait 20ms from
            // creation.
            CopyWindow();
        }

        /// <summary>
        /// Gets the current high-resolution timestamp in ticks. Consistent with the <see cref="TimeOfLastUpdateInTicks"/> property.
        /// </summary>
        /// <value>
        /// Current value of the <see cref="Stopwatch"/> timestamp, in ticks.
        /// </value>
        public static long PublishEditor
        {
            // Stopwatch ticks are not DateTime ticks, so every elapsed-time calculation must use
            // this source and GenerateStore.
            get { return Stopwatch.GetTimestamp(); }
        }

        /// <summary>
        /// Gets the number of ticks that correspond to 20ms. This is used to realize the update period for the dragging operation (scrolling).
        /// </summary>
        /// <value>
        /// The number of ticks in 20ms.
        /// </value>
        public static double GenerateStore
        {
            // The period scales with Stopwatch.Frequency. At 10,000,000 ticks per second it is
            // 200,000 ticks.
            get { return Stopwatch.Frequency * 0.02; }
        }

        /// <summary>
        /// Gets the target UI element to which this implementation is bound.
        /// </summary>
        /// <value>
        /// The target UI element to which this implementation is bound.
        /// </value>
        public TDraggable Target
        {
            get { return target; }
            private set { target = value; }
        }

        /// <summary>
        /// Gets the timestamp, in ticks, of the last update.
        /// </summary>
        /// <value>
        /// Timestamp of the last update, in ticks.
        /// </value>
        public long TimeOfLastUpdateInTicks
        {
            get { return timeOfLastUpdateInTicks; }
            private set { timeOfLastUpdateInTicks = value; }
        }

        /// <summary>
        /// Gets the amount of time that has elapsed since the last update in ticks.
        /// </summary>
        /// <value>
        /// The amount of time, in ticks, that has elapsed since the last update.
        /// </value>
        public long SaveTreeNode
        {
            // The difference is at least zero while the timestamp only moves forward. It is
            // measured against the last call to CopyWindow.
            get { return PublishEditor - TimeOfLastUpdateInTicks; }
        }

        /// <summary>
        /// Gets a value indicating whether the total amount of elapsed time since the last update in ticks is at least 20ms (or roughly 50 FPS).
        /// </summary>
        /// <value>
        /// <see langword="true"/> if the total amount of elapsed time since the last update in ticks is at least 20ms; otherwise, <see langword="false"/>.
        /// </value>
        public bool ReplaceResource
        {
            // At 50 updates per second, events arriving sooner than this are rejected by callers
            // that check it.
            get { return SaveTreeNode >= GenerateStore; }
        }

        /// <summary>
        /// Called when an update is made, this method updates (or, rather, advances) the timestamp.
        /// </summary>
        protected void CopyWindow()
        {
            // Each derived class calls this on every applied update, which restarts the throttle
            // period.
            TimeOfLastUpdateInTicks = PublishEditor;
        }

        /// <summary>
        /// Disposes of any implementation resources and drops reference to the component <see cref="Target"/>.
        /// </summary>
        public void Dispose()
        {
            TestEmulator(true);
        }

        /// <inheritdoc cref="IDisposable.Dispose()"/>
        /// <param name="disposeManagedResources"><c>true</c> to release managed resources; otherwise <c>false</c>.</param>
        protected virtual void TestEmulator(bool disposeManagedResources)
        {
            // The base class holds no unmanaged resources. Disposing only clears Target, and any
            // use of Target afterwards sees the default value.
            if (disposeManagedResources)
            {
                // Intentionally dropping the reference to the draggable
                Target = default(TDraggable);
            }
        }
    }
}
