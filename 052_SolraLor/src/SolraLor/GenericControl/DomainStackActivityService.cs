/*
 * Abstract ICommand base whose explicit Cmd property throws NotSupportedException rather than
 * returning a command.
 */
namespace SolraLor.GenericControl {
  using System;
  using PRIRORA.CmdInterp;
  using PRIRORA.SolraLor.GenericControl.Diagnostics;

  abstract class DomainStackActivityService : ICommand {
    protected DomainStackActivityService() { }

    CmdBase ICommand.Cmd => throw new NotSupportedException();
  }
}
