/*
 * Assembles the "SNAPshot" command level and adds four sub-commands in a fixed order. The first
 * two are built from the snapshotter, and the first also uses the domains manager and both host
 * providers. Snapshot sync and snapshot validation follow.
 */
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.SolraLor.Snapshotting;

namespace SolraLor
{
   internal class SnapshotCommandLevel
   {
      /// <summary>
      /// Initialised inline so the level already exists when the constructor body adds commands to
      /// it through Cmd.
      /// </summary>
      private readonly CmdLevel commandLevel = new CmdLevel("SNAPshot", "Interact with I/O Net snapshots.");

      internal SnapshotCommandLevel(
         Snapshotter snapshotter,
         DomainsManager domainsManager,
         IProvidesLocalHost localHostProvider,
         IProvidesLogicalsHost logicalsHostProvider,
         DockingPaneTokenOutlineAttribute fileRotatorOwner
      )
      {
         BuilderResolverOutlineAttribute hostCommands = new BuilderResolverOutlineAttribute(snapshotter, domainsManager, localHostProvider, logicalsHostProvider);
         Cmd.AddCmd(hostCommands.RegisterTreeNode);

         DockingPaneContextOutlineAttribute snapshotterCommands = new DockingPaneContextOutlineAttribute(snapshotter);
         Cmd.AddCmd(snapshotterCommands.AttachWindow);

         // The sync command reads its file rotator from fileRotatorOwner, and its Command is null
         // when that rotator is null.
         SnapshotSyncCommand syncCommand = new SnapshotSyncCommand(fileRotatorOwner);
         Cmd.AddCmd(syncCommand.Command);

         SnapshotValidationCommand validationCommand = new SnapshotValidationCommand();
         Cmd.AddCmd(validationCommand.Command);
      }
      internal CmdLevel Cmd
      {
         get
         {
            return commandLevel;
         }
      }
   }
}
