/*
 * Builds the SOLRALOR command level when the server boots, as a MEF-exported component with shared
 * creation policy, so one instance exists per container. The constructor first registers the level
 * with the singleton interpreter. It then creates a series of converter objects and adds the
 * command or nested level each one exposes. The converters are handed shared services, such as the
 * network manager singleton, the domains manager and the tag registry. Snapshot and labelling
 * commands are added only when their options are enabled.
 */
using System.ComponentModel.Composition;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Diagnostics.Connections;
using PRIRORA.SolraLor.Diagnostics.Labelling;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.NetworkTypes;
using PRIRORA.Options;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform.Composition;
using SolraLor;

namespace PRIRORA.SolraLor.Diagnostics;

/// <summary>
///     A MEF <see cref="IServerBootstrapComponent"/> that initializes SolraLor related components that the user can work
///     with.
/// </summary>
[Export(typeof(IServerBootstrapComponent))]
[PartCreationPolicy(CreationPolicy.Shared)]
public sealed class Init : ServerBootstrapComponent
{

    private Init()
    {
        // The SOLRALOR level is registered before its subcommands are added to it; this relies on the
        // level holding a reference that later additions update.
        Singleton<Interp>.Instance.AddCmd(SolraLorCmdLevel);

        // Fetched once and passed to the memory-provider, store-token, view-settings and
        // aspect-invoker converters, so they all resolve domains through the same manager.
        var domainsManager = CoreComponentsImporter.DomainsManager;




        var conditionDictionaryDriveConverter = new ConditionDictionaryDriveConverter(NetManager.Instance);
        SolraLorCmdLevel.AddCmd(conditionDictionaryDriveConverter.DeployCommand);



        var bitmapDriveConverter = new BitmapDriveConverter();
        SolraLorCmdLevel.AddCmd(bitmapDriveConverter.CheckComponent);


        var toolboxDriveConverter = new ToolboxDriveConverter(NetManager.Instance);
        SolraLorCmdLevel.AddCmd(toolboxDriveConverter.SortVector);



        var deviceCollectionDriveConverter = new DeviceCollectionDriveConverter();
        SolraLorCmdLevel.AddCmd(deviceCollectionDriveConverter.SortVector);


        var queueQueueDriveConverter = new QueueQueueDriveConverter(NetManager.Instance);
        SolraLorCmdLevel.AddCmd(queueQueueDriveConverter.AddCommand);


        // The terminals printer is built on the same network manager instance as the converter
        // that uses it.
        var imageTypeDriveConverter = new ImageTypeDriveConverter(
            NetManager.Instance,
            CoreComponentsImporter.ConnectionsManager.DynamicPortsRegistry,
            new TerminalsPrinter(NetManager.Instance));

        SolraLorCmdLevel.AddCmd(imageTypeDriveConverter.CleanAspect);



        var optionsStackDriveConverter = new OptionsStackDriveConverter(NetManager.Instance);
        SolraLorCmdLevel.AddCmd(optionsStackDriveConverter.CleanAspect);


        // The resulting Cmd is a nested "Tagging" level whose create, delete, list and tag
        // subcommands are filled in by this converter's constructor.
        var memoryProviderDriveConverter = new MemoryProviderDriveConverter(
            CoreComponentsImporter.GlobalTagsRegistry,
            domainsManager);
        SolraLorCmdLevel.AddCmd(memoryProviderDriveConverter.Cmd);


        var storeTokenDriveConverter = new StoreTokenDriveConverter(
            LogicalDevicesRegistry.Instance,
            domainsManager,
            CoreComponentsImporter.GlobalTagsRegistry);

        SolraLorCmdLevel.AddCmd(storeTokenDriveConverter.Cmd);



        var viewSettingsDriveConverter = new ViewSettingsDriveConverter(domainsManager,
                                                                        CoreComponentsImporter
                                                                            .PermissionsManager);
        SolraLorCmdLevel.AddCmd(viewSettingsDriveConverter.Cmd);


        // When the option is off, no snapshot command is added, so it never appears under
        // SOLRALOR.
        if (Options.Options.SupportsSolraLorSnapshotFiles)
        {
            var aspectInvokerDriveConverter = new AspectInvokerDriveConverter(
                NetManager.Instance.Snapshotter,
                domainsManager,
                Singleton<LocalHostProviderManager>.Instance.LocalHostProvider,
                LogicalDomainsProviders.Instance.HostProvider,
                NetManager.Instance.FileSync);

            SolraLorCmdLevel.AddCmd(aspectInvokerDriveConverter.Cmd);
        }


        if (Options.Options.HasLabellingSystemIntegration)
        {
            var labellingCommands = new LabellingCommands();

            SolraLorCmdLevel.AddCmd(labellingCommands.Cmd);
        }
    }


    /// <summary>
    /// As a static field, this level is initialized before the constructor runs, so it already
    /// exists when it is added to the interpreter.
    /// </summary>
    public static readonly CmdLevel SolraLorCmdLevel = new("SOLRALOR", "Commands related to SolraLor.");

}
