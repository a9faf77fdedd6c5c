namespace PRIRORA.WpfCustomControls.PriroraDragDrop {
    /// <summary>
    /// Whether the members of a drag drop group are dragged one at a time or together.
    /// </summary>
    public enum DragDropGroupMode {
        Multiple,
        Single
    }
}
