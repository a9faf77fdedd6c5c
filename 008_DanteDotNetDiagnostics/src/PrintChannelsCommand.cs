/*
 * Registers "PCHannels", which prints every name of the ChannelType enumeration on one line after
 * a fixed label.
 */
using System;

using PRIRORA.CmdInterp;

using DanteFacade.ConMon;

using PRIRORA.UtilsLib;

using Command = PRIRORA.DanteDotNet.Diagnostics.ConMon.Command;

namespace DanteDotNet.Diagnostics
{
    internal class PrintChannelsCommand : Command
    {
        public const string CmdName = "PCHannels";
        #region Command

        public override CmdBase Cmd
        {
            get
            {
                return new Cmd(
                        CmdName
                      , "Print valid channel types"
                      , PrintChannelTypes
                  );
            }
        }

        #endregion Command

        #region helper routines

        /// <summary>
        /// Public and static, so it can be called without a command instance. Enum.GetNames returns
        /// the names ordered by their underlying values.
        /// </summary>
        public static void PrintChannelTypes()
        {
            Console.WriteLine("ConMon channel types: " 
                                + Enum.GetNames(typeof(ChannelType)).AsString(false, true) 
                             );
        }

        #endregion
    }
}
