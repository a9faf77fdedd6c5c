using System;
using System.IO;
using System.Linq;
using System.Threading;
using PRIRORA.CmdInterp;
using PRIRORA.Diagnostics;
using PRIRORA.Diagnostics.Csv;
using PRIRORA.Diagnostics.Environmental;
using PRIRORA.Diagnostics.Platform;
using PRIRORA.UtilsLib;
using Xunit;

/// <summary>
/// The Diagnostics console levels, registered the way the program registers them and run on typed
/// input. Each level is registered once per process.
/// </summary>
[Collection("Console")]
public class DiagnosticsCommandTests
{
    private static readonly Lazy<bool> Registered = new Lazy<bool>(() =>
    {
        ProfilingInit.AddCommands();
        ListThreads.Init();
        ListThreads.AddCommands();
        ListQueues.AddCommands();
        new GarbageTest();
        new ThreadTest(startThreads: false);
        Singleton<Interp>.Instance.AddCmd(CommandsBuilder.Build());
        return true;
    });

    internal static string Type(string input)
    {
        bool unused = Registered.Value;
        return CmdInterpTests.Type(input);
    }

    [Fact]
    public void ProfilingListsAndShowsStopwatchesAndCounters()
    {
        var stopwatch = new ProfilingStopwatch("DiagTestWatch");
        stopwatch.Start();
        stopwatch.Stop();
        var counter = new ProfilingCounter("DiagTestCounter");
        counter.Increment();
        counter.Increment();

        string output = Type("PROFiling ListSW\nPROFiling ShowSW DiagTestWatch\nPROFiling ShowSW Nonesuch\nPROFiling ShowAllC\n");

        Assert.Contains("DiagTestWatch: count 1, total", output);
        Assert.Contains("No profiling stopwatch named \"Nonesuch\".", output);
        Assert.Contains("DiagTestCounter: 2", output);
    }

    [Fact]
    public void ThreadsListsRegisteredThreadsAndDumpsTheirStacks()
    {
        using (var release = new ManualResetEventSlim())
        {
            var worker = new Thread(() => release.Wait()) { Name = "DiagTestWorker", IsBackground = true };
            ThreadManager.Add(worker);
            worker.Start();
            try
            {
                string output = Type("THReads List\nTHReads STack\n");

                Assert.Contains(" DiagTestWorker", output);
                Assert.Contains("--- Thread " + worker.ManagedThreadId + " \"DiagTestWorker\"", output);
            }
            finally
            {
                release.Set();
            }
        }
    }

    [Fact]
    public void GarbageGrabsAndFreesMemory()
    {
        string output = Type("Garbage GRAB 2048 3\nGarbage FREE\nGarbage Show\n");

        Assert.Contains("2.00KB", output);
        Assert.Contains("Freed 6.00KB in total. Now 0 chunks left.", output);
    }

    [Fact]
    public void ThreadtestShowsThePool()
    {
        ThreadPool.GetMaxThreads(out int workers, out int ports);

        string output = Type("Threadtest POol\n");

        Assert.Contains("Worker Threads ..........  Min:", output);
        Assert.Contains("Max" + workers + " Available", output);
    }

    [Fact]
    public void ProcessUtilShowsItsProperties()
    {
        string output = Type("ProcessUtil Show\n");

        Assert.Contains("MachineName", output);
        Assert.Contains(Environment.MachineName, output);
    }

    [Fact]
    public void QueueListShowsEachQueuesDepths()
    {
        using (var release = new ManualResetEventSlim())
        using (var queue = new PcActionQueue("DiagTestQueue", null))
        {
            queue.EnqueueTask(() => release.Wait());
            queue.EnqueueTask(() => { });
            queue.EnqueueTask(() => { });
            SpinWait.SpinUntil(() => queue.Running, 5000);

            string output = Type("QueueList List\n");
            release.Set();

            Assert.Matches(@"DiagTestQueue\s+2\s+[23]\s+Inf\. True", output);
        }
    }

    [Fact]
    public void QueryAppliesFiltersInOrderAndPassesNullWithout()
    {
        int[] source = { 1, 2, 3, 4, 5, 6 };
        using (var query = new Query<int>(filter => (filter == null ? source : filter(source)).ToArray()))
        {
            Assert.Equal(source, query.Run());

            query.AddFilter(items => items.Where(i => i % 2 == 0));
            query.AddFilter(items => items.Take(2));

            Assert.Equal(new[] { 2, 4 }, query.Run());
        }
    }

    [Fact]
    public void CsvExportPutsEachValueUnderItsOwnHeading()
    {
        using (var csv = new CsvExport())
        {
            csv.AddRow();
            csv["Name"] = "a";
            csv["Depth"] = 1;
            csv.AddRow();
            csv["Depth"] = 2;

            string nl = Environment.NewLine;
            Assert.EndsWith("Name,Depth" + nl + "a,1" + nl + ",2" + nl, csv.Export());
        }
    }

    [Fact]
    public void CsvExportQuotesAValueWithACommaAndWritesDatesInTheirFormat()
    {
        using (var csv = new CsvExport())
        {
            csv.AddRow();
            csv["Name"] = "a,\"b\"";
            csv["When"] = new DateTime(2024, 5, 6, 7, 8, 9);

            Assert.EndsWith("\"a,\"\"b\"\"\",2024-05-06 07:08:09" + Environment.NewLine, csv.Export());
        }
    }
}
