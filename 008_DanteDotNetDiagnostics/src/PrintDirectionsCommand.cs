/*
 * Registers "PDIRections", which prints every name of the ChannelDirection enumeration on one line
 * after a fixed label.
 */
using System;

using PRIRORA.CmdInterp;

using DanteFacade.ConMon;

using PRIRORA.UtilsLib;

using Command = PRIRORA.DanteDotNet.Diagnostics.ConMon.Command;

namespace DanteDotNet.Diagnostics
{
    internal class PrintDirectionsCommand : Command
    {
        public const string CmdName = "PDIRections";
        #region Command

        public override CmdBase Cmd
        {
            get
            {
                return new Cmd(
                        CmdName
                      , "Print valid channel directions"
                      , PrintChannelDirections
                  );
            }
        }

        #endregion Command

        #region helper routines

        /// <summary>
        /// Public and static, so it can be called without a command instance. Enum.GetNames returns
        /// the names ordered by their underlying values.
        /// </summary>
        public static void PrintChannelDirections()
        {
            Console.WriteLine("ConMon channel directions: "
                                + Enum.GetNames(typeof(ChannelDirection)).AsString(false, true)
                             );
        }

        #endregion
    }
}
