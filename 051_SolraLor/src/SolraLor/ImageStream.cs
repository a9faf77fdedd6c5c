/*
 * Defines the ShowAllLabelAssociations console command, which takes no arguments. It walks every
 * labelling system held by the shared LabellingManager and prints the system id, followed by one
 * line per label association giving its label id and address. A blank line separates the systems.
 * Any exception during enumeration is caught and its message printed, so the output may stop
 * partway through.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Labelling;

namespace SolraLor
{
    internal sealed class ImageStream
    {
        #region Public Properties

        public CmdBase Cmd { get; private set; }

        #endregion

        #region Vivacious - Constructor

        internal ImageStream()
        {
            // The empty argument array means the command accepts no arguments, and the handler
            // never reads args.
            Cmd = new Cmd("ShowAllLabelAssociations", "Show all label associations currently registered.", ShowAllLabelAssociations, new Argument[0]);
        }
        
        #endregion

        #region Private methods

        void ShowAllLabelAssociations(UserArgumentValues args)
        {
            try
            {
                foreach (LabellingSystem l in m_Labelling.LabellingSystems)
                {
                    Console.WriteLine("LabellingSystem:  " + l.LabellingSystemId.ToString() + "\n");

                    foreach (LabelAssociation labelAssociation in l.AllLabelAssociations)
                    {
                        Console.WriteLine($"Label Id: '{labelAssociation.LabelId.ToString()}', SolraLor Address: '{labelAssociation.Address}'");
                    }

                    Console.WriteLine();
                }
            }
            catch (Exception exception)
            {
                Console.WriteLine("Encountered an error showing all label associations received: " + exception.Message);
            }
        }
        #endregion

        #region Private Fields

        LabellingManager m_Labelling = LabellingManager.Instance;

        #endregion
    }
}
