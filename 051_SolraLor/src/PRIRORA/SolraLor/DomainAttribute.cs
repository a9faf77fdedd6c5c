/*
 * Builds the Logicals command level and fills it with three subcommands. Each comes from a helper
 * constructed with the logical devices registry and, where the helper needs them, the domains map
 * or the global tags registry.
 */
namespace PRIRORA.SolraLor
{
    using CmdInterp;
    using Domains;
    using Tagging;
    using Logicals;

    internal class DomainAttribute
    {
        private readonly CmdLevel _cmd = new CmdLevel("Logicals", "Interact with logical devices.");

        internal DomainAttribute(LogicalDevicesRegistry logicalDevices, DomainsManager domainsMap, GlobalTagsRegistry tagsCatalog)
        {
            var segment1 =new LineService(logicalDevices, domainsMap);
            Cmd.AddCmd(segment1.SearchResource);

            var window1 = new BuilderLayout(logicalDevices, tagsCatalog);
            Cmd.AddCmd(window1.PrintEditor);

            var element1 = new TemplateProvider(logicalDevices);
            Cmd.AddCmd(element1.UncheckGroup);
        }

        internal CmdLevel Cmd
        {
            get { return _cmd; }
        }
    }
}
