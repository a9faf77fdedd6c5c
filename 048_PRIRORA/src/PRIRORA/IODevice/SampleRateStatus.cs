using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.IODevice
{
    /// <summary>
    /// Holds the current sample rate and notifies subscribers before and
    /// after it changes.
    /// </summary>
    public class SampleRateStatus
    {
        /// <summary>
        /// Raised before a new sample rate is stored.
        /// </summary>
        public event EventHandler<SampleRateEventArgs> SampleRateChanging;

        /// <summary>
        /// Raises the SampleRateChanging event.
        /// </summary>
        private void OnSampleRateChanging(SampleRateEventArgs args)
        {
            System.EventHandler<SampleRateEventArgs> EventHandler = SampleRateChanging;
            if (EventHandler != null) EventHandler(this, args);
        }

        /// <summary>
        /// Raised after a new sample rate has been stored.
        /// </summary>
        public event EventHandler<SampleRateEventArgs> SampleRateChanged;

        /// <summary>
        /// Raises the SampleRateChanged event.
        /// </summary>
        private void OnSampleRateChanged(SampleRateEventArgs args)
        {
            System.EventHandler<SampleRateEventArgs> EventHandler = SampleRateChanged;
            if (EventHandler != null) EventHandler(this, args);
        }

        /// <summary>
        /// Empty constructor.
        /// </summary>
        public SampleRateStatus(){}

        /// <summary>
        /// The current sample rate, or null if none has been set.
        /// </summary>
        private Nullable<SampleRate> sampleRate;

        /// <summary>
        ///	The current sample rate. When this property takes on a new
        /// value different than its previous value, the SampleRateChanging
        /// event is raised before the value is stored and the
        /// SampleRateChanged event after.
		///	</summary>
        public Nullable<SampleRate> SampleRate
        {
            get
            {
                return sampleRate;
            }

            protected set
            {
                // Equal values return early, so setting the same rate twice raises no events.
                if ( sampleRate == value )
                {
                    return;
                }

                // Setting null after a rate throws InvalidOperationException at this cast, before
                // any event is raised or the value is stored.
                OnSampleRateChanging(new SampleRateEventArgs((SampleRate)value));
                sampleRate = value;
                // When the Changing handlers run, the getter still returns the old rate; when the
                // Changed handlers run, it returns the new one.
                OnSampleRateChanged(new SampleRateEventArgs((SampleRate)sampleRate));
            }
        }
    }
}
