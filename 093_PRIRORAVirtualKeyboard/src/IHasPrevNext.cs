using PRIRORA.WpfCustomControls;

namespace PRIRORA.VirtualKeyboard
{
	public enum ContextType
    {
        None,
        PrevNext
    }

    /// <summary>
    /// Implemented by objects that needs a previous-next context when they enter editing mode (e.g lookup table descriptions )
    /// </summary>
    public interface IHasPrevNext
    {
        /// <summary>
        /// Each move returns another IHasPrevNext, so editing can step along a chain of items.
        /// </summary>
        IHasPrevNext GoToPrevious();
        IHasPrevNext GoToNext();
        PriroraTextBox EditableTextBox { get; }
    }
}
