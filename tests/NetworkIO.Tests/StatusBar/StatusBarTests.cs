using System;
using System.IO;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;
using PRIRORA.StatusBarLib;
using PRIRORA.UtilsLib;
using Xunit;

/// <summary>
/// The status bar as the Controller starts it (Program.InitStatusBar): messages sent through
/// StatusBar.SendMessage are queued and shown by the StatusBar console level.
/// </summary>
[Collection("Console")]
public class StatusBarTests
{
    private static readonly StatusBar Bar = Initialise();

    private static StatusBar Initialise()
    {
        // The status bar's function needs the process's one assigner.
        Assert.NotNull(AssignerTests.TheAssigner);
        Singleton<StatusBar>.Instance.Initialise("Test Status Bar", AssignerRegularity.PerAssigner, 0);
        return Singleton<StatusBar>.Instance;
    }

    private static string Type(string input)
    {
        return CmdInterpTests.Type(input);
    }

    [Fact]
    public void SentMessageIsShownByShowQueueCommand()
    {
        Assert.NotNull(Bar);
        StatusBar.SendMessage(new StatusMsgEventArgs("Device settings applied"));

        string shown = Type("StatusBar ShowQueue\n");

        Assert.Contains("'Device settings applied'", shown);
    }

    [Fact]
    public void ErrorCommandQueuesAnErrorMessage()
    {
        Assert.NotNull(Bar);

        string shown = Type("StatusBar Error \"Disk full\"\nStatusBar ShowQueue\n");

        Assert.Contains("'Disk full'", shown);
    }
}
