/*
 * Contract for a popup that can be opened and closed on request.
 */
namespace PRIRORA.DisplayUtils
{
    public interface IInterCancellingPopup
    {
        void Close();
        void Open();
    }
}
