/*
 * Assembles the "Tagging" command level and registers the Create, Delete, List and Tag commands of
 * four helper objects on it. All helpers share one GlobalTagsRegistry, and CommandQueue also gets
 * the DomainsManager.
 */
namespace SolraLor
{
    using PRIRORA.CmdInterp;
    using PRIRORA.SolraLor.Domains;
    using PRIRORA.SolraLor.Tagging;

    internal class ContextCollection
    {
        private readonly CmdLevel cmd = new CmdLevel(
            "Tagging",
            "Interact with metadata tags.");

        internal ContextCollection(
            GlobalTagsRegistry globalTagsRegistry,
            DomainsManager domainsManager)
        {
            var tags = new Deployment(globalTagsRegistry);
            this.cmd.AddCmd(tags.Create);

            var deploymentList = new DeploymentList(globalTagsRegistry);
            this.cmd.AddCmd(deploymentList.Delete);

            var referenceLayout = new ReferenceLayout(globalTagsRegistry);
            this.cmd.AddCmd(referenceLayout.List);

            var commandQueue = new CommandQueue(globalTagsRegistry, domainsManager);
            this.cmd.AddCmd(commandQueue.Tag);
        }

        /// <summary>
        /// Returns the level that the constructor filled, ready for a caller to attach to a command
        /// tree.
        /// </summary>
        internal CmdLevel Cmd
        {
            get
            {
                return this.cmd;
            }
        }
    }
}
