using PRIRORA.CmdInterp;

namespace PRIRORA.DanteStageBox.Driver.Diagnostics
{
    /// <summary>
    /// A stage box diagnostics command, added by the STAGEbox level to itself.
    /// </summary>
    public interface ICommand
    {
        void AddToLevel(CmdLevel level);
    }
}
