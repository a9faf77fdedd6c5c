using System;
using System.IO;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkUtils;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.TalbeVik;
using PRIRORA.UtilsLib;
using Xunit;

/// <summary>
/// Adapter detection as the controller's Program.Init calls it, then the Network ADapters
/// commands it registers, run on typed input.
/// </summary>
[Collection("Console")]
public class NetworkAdaptersTests
{
    private static string Type(string input)
    {
        return CmdInterpTests.Type(input);
    }

    [Fact]
    public void DetectAdaptersOnAPcRegistersTheAdaptersLevelAndInfoPrintsTheLanAdapter()
    {
        // The controller and updater families run on a PC.
        PRIRORA.TalbeVik.ProcessUtil.SetHardwarePlatform(HardwarePlatform.PC);
        if (!PRIRORA.UtilsLib.SystemFilePaths.ProductFileStructureKnown)
        {
            PRIRORA.UtilsLib.SystemFilePaths.SetProductFileStructure("NetworkIOUpdater");
        }

        Singleton<NetworkAdapters>.Instance.DetectAdapters(DetectionScope.UserFacing, false, null);

        var lan = Singleton<NetworkAdapters>.Instance.GetAdapterConfig(NetAdapterId.Lan);
        Assert.NotNull(lan);
        Assert.Equal(DetectionScope.UserFacing, Singleton<NetworkAdapters>.Instance.AdapterDetectionScope);
        // The host address now comes from the LAN adapter config (loopback while it has none).
        Assert.Equal(lan.IpAddress ?? "127.0.0.1", Singleton<HostNetworkInfo>.Instance.GetMainIpAddress());

        string output = Type("Network ADapters INFO\n");

        Assert.Contains(lan.ToString(), output);
    }
}
