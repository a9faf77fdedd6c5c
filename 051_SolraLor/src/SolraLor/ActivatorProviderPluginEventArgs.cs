/*
 * Creates the "Logicals" command level and, in the constructor, registers the BUILD, LIST and
 * DESTROY commands on it. Each command class gets the devices registry; BUILD also gets the
 * domains manager and LIST the global tags registry.
 */
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.SolraLor.Tagging;

namespace SolraLor
{
    internal class ActivatorProviderPluginEventArgs
    {
        private readonly CmdLevel cmdLevel = new CmdLevel("Logicals", "Interact with logical devices.");

        internal ActivatorProviderPluginEventArgs(LogicalDevicesRegistry devicesRegistry, DomainsManager domainsManager, GlobalTagsRegistry tagsRegistry)
        {
            var actionSetPluginEventArgs = new ActionSetPluginEventArgs(devicesRegistry, domainsManager);
            Cmd.AddCmd(actionSetPluginEventArgs.FormatPciture);
            var deviceTypePluginEventArgs = new DeviceTypePluginEventArgs(devicesRegistry, tagsRegistry);
            Cmd.AddCmd(deviceTypePluginEventArgs.PublishQueue);
            var pluginDeleter = new QueueStreamPluginEventArgs(devicesRegistry);
            Cmd.AddCmd(pluginDeleter.ResolveTreeNode);
        }

        internal CmdLevel Cmd => cmdLevel;
    }
}
