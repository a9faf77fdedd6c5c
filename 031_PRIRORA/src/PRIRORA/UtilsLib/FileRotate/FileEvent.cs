namespace PRIRORA.UtilsLib.FileRotate
{
    /// <summary>
    /// What happened to one of the rotated files.
    /// </summary>
    public enum FileEvent
    {
        Read,
        Write,
        FailedRead,
        FailedWrite,
    }
}
