/*
 * Holds one static command level named "GenericControl" and, when the container builds this shared
 * part, adds it under the imported diagnostics provider's command level.
 */
namespace PRIRORA.SolraLor.GenericControl.Diagnostics {
  using System.ComponentModel.Composition;
  using CmdInterp;

  [PartCreationPolicy(CreationPolicy.Shared)]
  [Export]
  public sealed class CmdLevelProvider {
    private static readonly CmdLevel cmdLevel = new CmdLevel("GenericControl", "Commands related to SolraLor.GenericControl.");

    [ImportingConstructor]
    private CmdLevelProvider(SolraLor.Diagnostics.CmdLevelProvider c) {
      c.CmdLevel.AddCmd(cmdLevel);
    }

    public CmdLevel CmdLevel => cmdLevel;
  }
}
