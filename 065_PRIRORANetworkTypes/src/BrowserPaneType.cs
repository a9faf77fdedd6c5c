/*
 * Which browser pane is meant; LeftPane is 0.
 */
namespace PRIRORA.NetworkTypes
{
    public enum BrowserPaneType
    {
        LeftPane = 0,
        RightPane = 1
    }
}
