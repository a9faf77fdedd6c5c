using System;
using System.Collections.Generic;
using PRIRORA.Severity;

using PRIRORA.NetworkTypes;
using PRIRORA.CmdInterp;
using PRIRORA.UtilsLib;

namespace PRIRORA.AssignerLib
{
    /// <summary>
    /// Abstract parent of AssignerVariable variants.
    /// </summary>
    public abstract class AssignerVariable
    {
        #region Constructors and Destructors
        
        // static constructor; add interpreter entries
        static AssignerVariable()
        {
            // Runs once per process, before the first variable is created, so the Show diagnostic
            // is registered exactly once.
            var cmdLevel = new CmdLevel("AssignerVariable", "Assigner Variable Diagnostics");
            cmdLevel.AddCmd(new Cmd("Show", "Show all assigner variables", ShowAssignerVariables));

            // add to extant commands
            Singleton<Interp>.Instance.FindOrAddLevel("ASSigner", null).AddCmd(cmdLevel);
        }

        // constructor
        protected AssignerVariable()
        {
        }
        #endregion

        #region Internal Private and Protected Constants, Members and Methods

        protected static readonly SeverityTraceSource s_trace = new SeverityTraceSource("AssignerVariable");

        /// <summary>
        /// Used only by the Show diagnostic; every variable is added and none is ever removed.
        /// </summary>
        private static readonly List<AssignerVariable> s_assignerVariables = new List<AssignerVariable>();

        /// <summary>
        /// Keyed by variable name, so application-defined variables of the same name share one
        /// function.
        /// </summary>
        protected static readonly Dictionary<string, AssignerFunction> s_assignerFunctions = new Dictionary<string, AssignerFunction>();

        // common constructor part; add to list of assigner variables for 'show' diagnostic
        protected static void AddToList(AssignerVariable variable)
        {
            // No lock, so variables are expected to be created from one thread.
            s_assignerVariables.Add(variable);
        }

        // show all assigner variables
        private static void ShowAssignerVariables()
        {
            // Output goes to the console because this runs as an interpreter command.
            Console.WriteLine("Showing all assigner variables:");
            foreach (var v in s_assignerVariables)
            {
                Console.WriteLine();
                v.Show("  ");
            }
        }
        #endregion

        #region Protected Methods

        // show content: to be implemented by children
        protected abstract void Show(string preamble);
        #endregion
    }
}
