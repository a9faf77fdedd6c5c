/*
 * Defines the ShowAllLabelAssociations console command, which takes no arguments. For each
 * labelling system of the LabellingManager singleton, it lists every registered label association
 * as a label id and its SolraLor Address. The command is built once in the constructor and exposed
 * through Cmd, and the handler writes directly to the console.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Labelling;

namespace PRIRORA.SolraLor
    {
    /// <summary>
    /// Show all SolraLor label association command class.
    /// </summary>
    internal sealed class SymbolResolver
        {
        /// <summary />
        private PRIRORA.CmdInterp.CmdBase rootKeywords;

        /// <summary />
        private readonly LabellingManager rootVersion = LabellingManager.Instance;

        /// <summary>
        /// To create ShowAllLabelAssociationsCommand instance.
        /// </summary>
        internal SymbolResolver()
            {
            // No arguments are declared, so the handler never reads its values parameter.
            Cmd = new Cmd("ShowAllLabelAssociations", "Show all label associations currently registered.",
                          new CmdArgsDelegate(BatchBuildPackage));
            }

        /// <summary>
        /// ShowAllLabelAssociationsCommand Cmd.
        /// </summary>
        public CmdBase Cmd
            {
            get
                {
                return rootKeywords;
                }
            private set
                {
                rootKeywords = value;
                }
            }

        /// <summary>
        /// CmdArgsDelegate for CLI argument handler.
        /// </summary>
        /// <param name="values"  />
        private void BatchBuildPackage(UserArgumentValues values)
            {
            try
                {
                // Systems are printed in the manager's enumeration order. A system with no
                // associations still gets its header, followed by two blank lines: one from the
                // embedded newline and one from the empty WriteLine.
                foreach (var system in rootVersion.LabellingSystems)
                    {
                    Console.WriteLine("LabellingSystem:  " + system.LabellingSystemId + "\n");
                    foreach (var labelAssociation in system.AllLabelAssociations)
                        Console.WriteLine(string.Format("Label Id: '{0}', SolraLor Address: '{1}'", labelAssociation.LabelId, labelAssociation.Address));
                    Console.WriteLine();
                    }
                }
            catch (Exception e)
                {
                // An exception partway through leaves the lines already printed in place and adds
                // this message after them.
                Console.WriteLine("Encountered an error showing all label associations received: " + e.Message);
                }
            }
        }
    }
