using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Diagnostics;

namespace PRIRORA.SolraLor.Diagnostics.Labelling
{
    using global::SolraLor;

    /// <summary>
    /// A generic command set.
    /// Encapsulates the behaviour of 'Labels' emulator level.
    /// </summary>
    public class LabellingCommands
    {
        /// <summary>
        /// Level named "LABels"; the mixed case is kept as registered.
        /// </summary>
        private readonly CmdLevel level
            = new CmdLevel("LABels", "Commands relating to label import.");

        /// <summary>
        /// Every label command is created once here and registered in this order; each takes the
        /// shared LabellingManager on construction.
        /// </summary>
        public LabellingCommands()
        {
            _ = Cmd.AddCmd(new AddLabelCommand().Cmd);
            _ = Cmd.AddCmd(new AddLabelAssociationCommand().Cmd);
            _ = Cmd.AddCmd(new UpdateLabelAssociationCommand().Cmd);
            _ = Cmd.AddCmd(new PRIRORA.SolraLor.RemoveLabelCommand().Cmd);
            _ = Cmd.AddCmd(new RemoveLabelAssociationCommand().Cmd);
            _ = Cmd.AddCmd(new ShowAllLabelsCommand().Cmd);
            _ = Cmd.AddCmd(new ShowAllLabelAssociationsCommand().Cmd);
            _ = Cmd.AddCmd(new AddTestDataCommand().Cmd);
        }

        /// <summary>
        /// Gets level of the emulator with the set of desired commands.
        /// </summary>
        public CmdLevel Cmd => this.level;
    }
}
