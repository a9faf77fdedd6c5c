using System;
using PRIRORA.Diagnostics.DispatcherWork;
using PRIRORA.Diagnostics.DispatcherWork.Commands;
using Xunit;

/// <summary>
/// The DISPatcher level, built on the profiler of the calling thread's Dispatcher.
/// </summary>
[Collection("Console")]
public class DispatcherCommandTests
{
    private static readonly Lazy<bool> Registered = new Lazy<bool>(() =>
    {
        DispatcherProfilingCommands.Build(new DispatcherProfiler());
        return true;
    });

    private static string Type(string input)
    {
        bool unused = Registered.Value;
        return DiagnosticsCommandTests.Type(input);
    }

    /// <summary>
    /// START/STOP attach WPF's DispatcherHooks, which Mono's WindowsBase lacks, so the run itself
    /// is not driven here.
    /// </summary>
    [Fact]
    public void DispatcherReportsStatusLaggyOperationsAndMonitors()
    {
        string output = Type("DISPatcher STatus\nDISPatcher LAGgy\nDISPatcher MONitor -r Refresh\nDISPatcher MONitor\nDISPatcher AUTOreset\n");

        Assert.Contains("Dispatcher profiling has never run.", output);
        Assert.Contains("Laggy operation completion time threshold: 20ms." + Environment.NewLine + "No laggy operations recorded.", output);
        Assert.Contains("Registered operations-monitor for \"Refresh\".", output);
        Assert.Contains("Operations monitor [hitcount: 0][\"Refresh\"]", output);
        Assert.Contains("Auto-resetting is disabled.", output);
    }
}
