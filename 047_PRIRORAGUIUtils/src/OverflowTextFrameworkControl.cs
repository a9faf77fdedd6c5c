/*
 * Lists two text control kinds, TextBlock and TextBox, as enum values.
 */
namespace PRIRORA.GUIUtils {
    public enum OverflowTextFrameworkControl {
        TextBlock,
        TextBox
    }
}
