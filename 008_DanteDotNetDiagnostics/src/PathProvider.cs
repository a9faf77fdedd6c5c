/*
 * Adds a command, named by the messageLength constant, that prints the names of every ChannelType
 * value on one line, separated by spaces.
 */
using System;
using DanteFacade.ConMon;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics.ConMon;
using PRIRORA.UtilsLib;

// ReSharper disable once CheckNamespace
namespace DanteDotNet.Diagnostics {
    internal class PathProvider : Command {
        #region Public

        /// <summary>
        /// Name of this command
        /// </summary>
        public const string messageLength = "PCHannels";

        #endregion  // Public

        #region Construction and Destruction

        public PathProvider() {
        }
        #endregion // Construction and Destruction

        public override CmdBase Cmd => new Cmd(messageLength, "Print valid channel types", ConnectNode );

        /// <summary>
        /// Enum.GetNames returns the names sorted by their underlying values, so the list follows
        /// those values and not declaration order.
        /// </summary>
        public static void ConnectNode() {
            Console.WriteLine("ConMon channel types: " + Enum.GetNames(typeof (ChannelType)).AsString(false, true, " "));
        }
    }
}
