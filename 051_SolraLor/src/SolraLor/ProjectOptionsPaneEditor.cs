/*
 * Gathers snapshot-related commands under one command level named SNAPshot. The constructor builds
 * three pane editors from the supplied services and registers the command each one exposes, and
 * callers reach the filled level through Cmd.
 */
#region Imports

using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.SolraLor.Snapshotting;

#endregion //Imports

namespace SolraLor
{
  internal class ProjectOptionsPaneEditor
  {
    #region Constructors

    internal ProjectOptionsPaneEditor(Snapshotter snapshotter, DomainsManager domainsManager, IProvidesLocalHost localHostProvider, IProvidesLogicalsHost logicalsHostProvider, SymbolInfoPaneEditor symbolInfoEditor)
    {
      var snapshotPrinter = new DriveStackPaneEditor(snapshotter, domainsManager, localHostProvider, logicalsHostProvider);
      Cmd.AddCmd(snapshotPrinter.OpenSolution);
      var snapshotsCollectionPrinter = new OptionsCollectionPaneEditor(snapshotter);
      Cmd.AddCmd(snapshotsCollectionPrinter.ExtractDrive);
      var autoSnapsPrinter = new VectorSetPaneEditor(symbolInfoEditor);
      // ConnectNetwork returns null when the symbol info editor has no file rotator, so AddCmd can
      // be handed null here.
      Cmd.AddCmd(autoSnapsPrinter.ConnectNetwork);
    }

    #endregion //Constructors

    #region Properties

    #region Internal

    internal CmdLevel Cmd
    {
      get { return cmdLevel; }
    }

    #endregion //Internal

    #endregion //Properties

    #region Fields

    /// <summary>
    /// As a field initializer, this runs before the constructor body, so the level already exists
    /// when the constructor adds commands to it.
    /// </summary>
    private readonly CmdLevel cmdLevel = new CmdLevel("SNAPshot", "Interact with I/O Net snapshots.");

    #endregion //Fields
  }
}
