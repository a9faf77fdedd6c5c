/*
 * Groups the snapshot-related console commands under one command level. The constructor builds
 * three command providers from the supplied snapshotter, domain manager, hosts and
 * BuilderProvider. It adds the command each provider exposes to the level. The Cmd property then
 * hands the populated level to the caller.
 */
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Labelling;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.SolraLor.Snapshotting;

namespace PRIRORA.SolraLor
    {
    /// <summary>
    /// Commands that provide insight into snapshots.
    /// </summary>
    internal class DialogDesigner
        {
        /// <summary>
        /// To instantiate.
        /// </summary>
        /// <param name="snapshotter"  />
        /// <param name="domains"  />
        /// <param name="subdomains"  />
        /// <param name="serviceDispatcher"  />
        /// <param name="builderProvider"  />
        internal DialogDesigner(Snapshotter snapshotter, DomainsManager domains, IProvidesLocalHost subdomains, IProvidesLogicalsHost serviceDispatcher, BuilderProvider builderProvider)
            {
            ConfigSettings settings = new ConfigSettings(snapshotter, domains, subdomains, serviceDispatcher);
            // The level field is initialized before the constructor body runs, so commands can be
            // added to it here.
            Cmd.AddCmd(settings.JoinComponent);

            PageDesigner dmsg = new PageDesigner(snapshotter);
            Cmd.AddCmd(dmsg.ChangeOptions);

            ClientService fileSync = new ClientService(builderProvider);
            // ViewPage yields null when the BuilderProvider has no FileRotator, and that value is
            // passed to AddCmd as is.
            Cmd.AddCmd(fileSync.ViewPage);
            }


        internal CmdLevel Cmd
            {
            get
                {
                return rootVersion;
                }
            }


        private readonly CmdLevel rootVersion = new CmdLevel("SNAPshot", "Interact with I/O Net snapshots.");
        }
    }
