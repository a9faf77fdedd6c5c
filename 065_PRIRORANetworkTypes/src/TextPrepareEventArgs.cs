/*
 * PrepareEventArgs subtype whose only constructor is private, so outside code can't create it
 * directly.
 */
namespace PRIRORA.NetworkTypes
{
    public class TextPrepareEventArgs : PrepareEventArgs
    {
        private TextPrepareEventArgs()
        {
        }
    }
}
