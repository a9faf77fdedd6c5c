/*
 * Adds a MsgDelay command that reads one integer argument and passes it to the client as the
 * diagnostic delay, in milliseconds, for its message thread.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics.ConMon;

// ReSharper disable once CheckNamespace
namespace DanteDotNet.Diagnostics {

    internal sealed class AspectType : Command {
        #region Construction

        public AspectType() {
        }

        #endregion // Construction

        public override CmdBase Cmd => new Cmd("MsgDelay", "Set Diagnostic Message Delay in MS.", SetMessageDelay);

        private void SetMessageDelay() {
            // With no argument left on the line, it prints a notice and leaves the delay as it is.
            if (Interp.Instance.EndOfLine()) {
                Console.WriteLine(@"Missing time in ms paramaeter");
                return;
            }

            int msecs;
            Interp.Instance.GetInt(out msecs);

            // In the default unchecked context, a negative value converts to a large unsigned
            // number.
            Client.SetMessageThreadDiagnosticDelay((uint) msecs);

            return;
        }
    }
}
