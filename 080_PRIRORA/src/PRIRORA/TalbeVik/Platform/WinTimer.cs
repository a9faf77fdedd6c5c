namespace PRIRORA.TalbeVik.Platform
{
    /// <summary>
    /// uses Win32 API functions to get a timer function with millisecond resolution
    /// <para>(not as stable as expected or hoped for, that's why there's WinTimerTest to check
    /// if the implementation is reasonably correct)</para>
    /// </summary>
    /// <remarks>
    /// <see href="http://msdn.microsoft.com/library/default.asp?url=/library/en-us/dllproc/base/time_functions.asp"/>
    /// <para_link rel="msdn.com" href="msdnlibrary" class="local">.Net TimerClass__http://www.codeproject.com/KB/dotnet/TimerClass.aspx</para_link>
    /// </remarks>
    public abstract class WinTimer
    {
        protected abstract long ReadCount();
        protected abstract void InitialiseFrequency();

        /// <summary>
        /// indicates all's well and the public part of most functions can proceed without errors
        /// </summary>
        private bool _initialised;

        /// <summary>
        /// The virtual InitialiseFrequency runs here, before any derived constructor body, so
        /// subclasses must not depend on their own fields in it.
        /// </summary>
        protected WinTimer()
        {
            Initialise();
        }

        /// <summary>
        /// Raw count taken by Start(). Duration is (count - _start) / Frequency, so 3000 ticks at
        /// 1000 Hz gives 3.0 s.
        /// </summary>
        private long _start;

        /// <summary>
        /// see getter
        /// </summary>
        private double _duration;
        /// <summary>
        /// calculates the duration of the timer's run
        /// </summary>
        /// <remarks>only called after timer's stopped</remarks>
        private void CalcDuration()
        {
            _duration = (ReadCount() - _start) / (double)Frequency;
        }
        /// <summary>
        /// see property
        /// </summary>
        private long _frequency;

        /// <summary>
        /// gets the frequency
        /// </summary>
        public long Frequency
        {
            get => _frequency;
            set => _frequency = value;
        }

        /// <summary>
        /// gets the duration in seconds
        /// </summary>
        public double Duration
        {
            get
            {
                // While running, every read recomputes the elapsed time. After Stop, the value
                // frozen by Stop is returned.
                if (_initialised)
                    CalcDuration();
                return _duration;
            }
        }

        /// <summary>
        /// Initialiser for the Timer class.
        /// </summary>
        public void Initialise()
        {
            InitialiseFrequency();
        }

        /// <summary>
        /// This procedure starts the hi resolution timer running.
        /// </summary>
        public void Start()
        {
            // Start can be called again to restart. The previous duration is discarded.
            _duration = 0;
            _start = ReadCount();
            _initialised = true;
        }


        /// <summary>
        /// This procedure stops the hi resolution timer.
        /// </summary>
        public void Stop()
        {
            // Must come before clearing _initialised, otherwise Duration would keep returning the
            // old value.
            CalcDuration();
            _initialised = false;
        }
    }
}
