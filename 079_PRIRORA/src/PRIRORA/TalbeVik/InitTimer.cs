/*
 * Times nested init steps with Stopwatch timestamps and prints them to the console as a table.
 * InitStart raises the nesting level and stamps the start time. InitEnd stamps the end time,
 * stores the record and lowers the level, so each start must be paired with exactly one end. Init
 * wraps an action in such a pair.
 */
namespace PRIRORA.TalbeVik
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.Linq;
    using PRIRORA.Severity;
    using PRIRORA.UtilsLib;

    public class InitTimer
    {
        public InitTimer()
        {
        }

        public class InitData
        {
            private string name;
            private long startTime;
            private long endTime;
            private long? runTime;
            private bool asynch;
            private int indentLevel;

            public InitData()
            {
            }

            public string Name { get => name; set => name = value; }

            public long StartTime { get => startTime; set => startTime = value; }

            public long EndTime { get => endTime; set => endTime = value; }

            public long? RunTime { get => runTime; set => runTime = value; }

            public bool Asych { get => asynch; set => asynch = value; }

            public int IndentLevel { get => indentLevel; set => indentLevel = value; }

            internal void Show(int indent)
            {
                // PadLeft right-aligns the name in a width of the longest name plus four per
                // level: with a longest name of 6, a level-2 name "Net" is padded to 14
                // characters.
                var indented = Name.PadLeft(indent + (IndentLevel * 4));
                Console.WriteLine(
                    "{0} {1} {2} {3}",
                    indented, 
                    TimeSpan.FromMilliseconds(StopwatchHelperFunctions.TimestampTicksToMilliseconds(EndTime - StartTime)).ToString(@"mm\:ss\.f", CultureInfo.InvariantCulture), 
                    Asych ? "=>" : "",
                    RunTime != null ? TimeSpan.FromMilliseconds(StopwatchHelperFunctions.TimestampTicksToMilliseconds(RunTime.Value - StartTime)).ToString(@"mm\:ss\.f", CultureInfo.InvariantCulture) : "");
            }
        }

        private readonly List<InitData> timings = new List<InitData>();
        private int indentLevel;
        private SeverityTraceSource traceSource;

        public void ShowProgress(SeverityTraceSource traceSource)
        {
            // No trace is written until this is called; afterwards each InitStart logs its name.
            this.traceSource = traceSource;
        }

        public void Init(string name, Action action)
        {
            InitData init = InitStart(name);
            action();
            InitEnd(init);
        }

        public InitData InitStart(string name)
        {
            indentLevel++;

            InitData initData = new InitData
            {
                Name = name,
                StartTime = Stopwatch.GetTimestamp(),
                IndentLevel = indentLevel,
            };
            traceSource?.TraceEvent(TraceEventType.Information, 0, "Init '{0}'...", name);
            return initData;
        }

        public void InitEnd(InitData initData)
        {
            initData.EndTime = Stopwatch.GetTimestamp();

            // Records are added when a step ends, so a nested step appears before the step that
            // contains it: Init("A", () => Init("B", ...)) stores B at level 2, then A at level 1.
            timings.Add(initData);
            indentLevel--;
        }

        public void Show()
        {
            // Max throws on an empty sequence, so Show needs at least one recorded timing.
            var max = timings.Select(time => time.Name.Length).Max();
            Console.WriteLine("Init Times:");
            foreach (var time in timings)
            {
                time.Show(max);
            }
        }
    }
}
