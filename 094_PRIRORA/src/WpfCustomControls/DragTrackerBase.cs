/*
 * Holds the element being dragged and a Stopwatch timestamp of the last applied drag step, so that
 * derived trackers can throttle steps to one per 20 ms. The constructor stamps the time, derived
 * classes call UpdateTime after each step, and IsIntervalElapsed compares elapsed ticks with
 * MinimumIntervalInTicks. Dispose drops the reference to the target.
 */
using System;
using System.Diagnostics;
using System.Windows;
using PRIRORA.WpfCustomControls.Modification;

namespace WpfCustomControls
{
    /// <summary>
    /// 儲存上個滑鼠或手指事件的時間和一個目標，以及進行狀態轉換。
    /// </summary>
    internal abstract class DragTrackerBase<T> : IDisposable
        where T : UIElement, IDraggable
    {
        // 狀態
        private T target;
        private long timeOfLastUpdateInTicks;

        // 屬性
        /// <summary>
        /// 自電腦開機以來經過的Ticks數量。
        /// </summary>
        public static long CurrentTicks
        {
            get { return Stopwatch.GetTimestamp(); }
        }
        public static double MinimumIntervalInTicks
        {
            // Frequency is ticks per second, so this is 0.02 s; at 10,000,000 ticks per second it
            // gives 200,000 ticks.
            get { return Stopwatch.Frequency * 0.02; }
        }
        /// <summary>
        /// 嘗試調整目標。
        /// </summary>
        public T Target
        {
            get { return target; }
            private set { target = value; }
        }
        /// <summary>
        /// 以Ticks為單位。
        /// </summary>
        public long TimeOfLastUpdateInTicks
        {
            get { return timeOfLastUpdateInTicks; }
            private set { timeOfLastUpdateInTicks = value; }
        }
        /// <summary>
        /// 以Ticks為單位。
        /// </summary>
        public long TicksSinceLastUpdate
        {
            get { return CurrentTicks - TimeOfLastUpdateInTicks; }
        }
        /// <summary>
        /// 是否足夠久沒有進行動作？
        /// </summary>
        public bool IsIntervalElapsed
        {
            get { return TicksSinceLastUpdate >= MinimumIntervalInTicks; }
        }

        // 一般成員函數
        protected DragTrackerBase(T target)
        {
            Target = target;
            // Stamping here means a move arriving within 20 ms of construction is rejected by the
            // interval check.
            UpdateTime();
        }
        protected void UpdateTime() { TimeOfLastUpdateInTicks = CurrentTicks; }

        public void Dispose() { Dispose(true); }

        protected virtual void Dispose(bool disposing)
        {
            // Only the managed path clears the target; there is nothing unmanaged to release.
            if (disposing) { Target = null; }
        }
    }
}
