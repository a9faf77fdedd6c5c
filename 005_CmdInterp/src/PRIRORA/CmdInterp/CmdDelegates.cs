namespace PRIRORA.CmdInterp
{
    /// <summary>
    /// Handler of a command that reads what it needs from the rest of the line itself, through
    /// <see cref="Interp.GetToken"/>, <see cref="Interp.RestOfLine"/> and the like.
    /// </summary>
    public delegate void CmdDelegate();

    /// <summary>
    /// Handler of a command whose declared arguments the interpreter has read from the line.
    /// </summary>
    public delegate void CmdArgsDelegate(UserArgumentValues args);
}
