using PRIRORA.CmdInterp;
using static PRIRORA.DanteDotNet.DanteAPI;

namespace DanteDotNet.Diagnostics
{
   /// <summary>
   /// Builds the SUBscriptions command level. Commands are listed in the order they are added.
   /// </summary>
   internal sealed class SubscriptionsCommandLevel : PRIRORA.DanteDotNet.Diagnostics.ConMon.Command
   {
      readonly CmdLevel commandLevel;

      internal SubscriptionsCommandLevel()
      {
         // The level is built once in the constructor, so Cmd always returns the same instance.
         commandLevel = new CmdLevel("SUBscriptions", "Commands that configure subscriptions");
         commandLevel.AddCmd(new ReferenceSite().Cmd);
         commandLevel.AddCmd(new Condition().Cmd);
         commandLevel.AddCmd(new GroupList().Cmd);
         commandLevel.AddCmd(new VectorAttribute().Cmd);
         commandLevel.AddCmd(new SolutionContext().Cmd);
         commandLevel.AddCmd(new ActionSet().Cmd);
      }

      public override CmdBase Cmd { get { return commandLevel; } }
   }
}
