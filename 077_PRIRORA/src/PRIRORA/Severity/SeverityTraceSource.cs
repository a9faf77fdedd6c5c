using System;
using System.Diagnostics;

namespace PRIRORA.Severity
{
    /// <summary>
    /// A named trace source whose events go to the listeners of the <see cref="SeveritySetter"/>
    /// (the console and the log file) once those are set up.
    /// </summary>
    public class SeverityTraceSource : TraceSource
    {
        private readonly bool levelAdjustable;
        private DateTime beginTime;

        public SeverityTraceSource(string name)
            : this(name, SourceLevels.Warning)
        {
        }

        public SeverityTraceSource(string name, bool register)
            : this(name, SourceLevels.Warning, register)
        {
        }

        /// <param name="register">false keeps the source away from the severity listeners (as in a designer).</param>
        /// <param name="levelAdjustable">false fixes the level at the one given here.</param>
        public SeverityTraceSource(string name, SourceLevels defaultLevel, bool register = true, bool levelAdjustable = true)
            : base(name, defaultLevel)
        {
            this.levelAdjustable = levelAdjustable;
            if (register)
            {
                SeveritySetter.Register(this);
            }
        }

        /// <summary>A source named after the type that traces through it.</summary>
        public static SeverityTraceSource Build<T>(bool register = true)
        {
            return new SeverityTraceSource(typeof(T).Name, SourceLevels.Information, register);
        }

        /// <summary>Whether <see cref="SeveritySetter"/> may change this source's level.</summary>
        public bool LevelAdjustable
        {
            get { return levelAdjustable; }
        }

        /// <summary>Marks the start of the program (or of the part that owns the source).</summary>
        public void Begin(string information = null)
        {
            beginTime = DateTime.Now;
            TraceEventAlways(TraceEventType.Start, 0, information == null ? "Begin" : "Begin: " + information);
        }

        /// <summary>Marks the end begun by <see cref="Begin"/>, with the time that passed.</summary>
        public void End()
        {
            TraceEventAlways(TraceEventType.Stop, 0, "End after {0}", DateTime.Now - beginTime);
        }

        /// <summary>Reports how long start-up took from <paramref name="startTime"/>.</summary>
        public void StatupComplete(DateTime startTime)
        {
            TraceEventAlways(TraceEventType.Information, 0, "Startup complete in {0:0.000} s", (DateTime.Now - startTime).TotalSeconds);
        }

        /// <summary>Traces a formatted event with id 0.</summary>
        public void TraceEvent(TraceEventType eventType, string format, params object[] args)
        {
            TraceEvent(eventType, 0, format, args);
        }

        /// <summary>Traces the event whatever the level of the source's switch.</summary>
        public void TraceEventAlways(TraceEventType eventType, int id, string format, params object[] args)
        {
            var level = Switch.Level;
            Switch.Level = SourceLevels.All;
            try
            {
                TraceEvent(eventType, id, format, args);
            }
            finally
            {
                Switch.Level = level;
            }
        }
    }
}
