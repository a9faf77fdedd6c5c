namespace PRIRORA.WpfCustomControls.PriroraDragDrop
{
    /// <summary> Runs a drop on the sending operation with the drop arguments. </summary>
    public delegate void DropCommandExecuteDelegate(object sender, DropCommandArgs args);

    /// <summary> Tells whether a drop can run. </summary>
    public delegate bool DropCommandCanExecuteDelegate(object sender, DropCommandArgs args);
}
