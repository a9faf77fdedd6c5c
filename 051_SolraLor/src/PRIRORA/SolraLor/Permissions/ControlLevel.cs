/*
 * Two control levels; Listener is the implicit zero default value.
 */
namespace PRIRORA.SolraLor.Permissions
{
    public enum ControlLevel
    {
        Listener,

        Controller
    }
}
