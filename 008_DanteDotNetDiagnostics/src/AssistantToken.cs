/*
 * Adds a command, named by the sessionSet constant, that prints the names of every
 * ChannelDirection value on one line, separated by spaces.
 */
using System;
using DanteFacade.ConMon;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics.ConMon;
using PRIRORA.UtilsLib;

// ReSharper disable once CheckNamespace
namespace DanteDotNet.Diagnostics {
    internal class AssistantToken : Command {
        #region Public

        /// <summary>
        /// Name of this command
        /// </summary>
        public const string sessionSet = "PDIRections";

        #endregion  // Public

        #region Construction and Destruction

        public AssistantToken() {
        }

        #endregion // Construction and Destruction

        public override CmdBase Cmd => new Cmd(sessionSet, "Print valid channel directions", DisposeTreeNode);

        /// <summary>
        /// Enum.GetNames returns the names sorted by their underlying values, so the printed order
        /// follows those values and not the spelling.
        /// </summary>
        public static void DisposeTreeNode() {
            Console.WriteLine("ConMon channel directions: " +
                              Enum.GetNames(typeof (ChannelDirection)).AsString(false, true, " "));
        }
    }
}
