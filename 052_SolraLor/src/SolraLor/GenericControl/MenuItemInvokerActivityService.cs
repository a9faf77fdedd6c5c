/*
 * Bootstrap component that imports every ICommand part. Once imports are satisfied, it adds each
 * one's Cmd to the GenericControl command level.
 */
namespace SolraLor.GenericControl {
  using System.ComponentModel.Composition;
  using PRIRORA.CmdInterp;
  using PRIRORA.SolraLor.GenericControl.Diagnostics;
  using PRIRORA.UtilsLib.Composition;

  [PartCreationPolicy(CreationPolicy.Shared)]
  [Export(typeof(IServerBootstrapComponent))]
  sealed class MenuItemInvokerActivityService : InitComponentImporter<ICommand>, IServerBootstrapComponent {
    private CmdLevelProvider uriInitializedAndlogCount;

    [Import]
    private CmdLevelProvider CmdLevelProvider {
      get => uriInitializedAndlogCount;

      set => uriInitializedAndlogCount = value;
    }

    protected override void HandleImportsSatisfied() {
      // Base handling runs before Components is enumerated.
      base.HandleImportsSatisfied();
      CmdLevel CmdLevel = CmdLevelProvider.CmdLevel;
      foreach (ICommand Command in Components) {
        // Each imported command's Cmd is read here, so it must return a usable command.
        CmdLevel.AddCmd(Command.Cmd);
      }
    }
  }
}
