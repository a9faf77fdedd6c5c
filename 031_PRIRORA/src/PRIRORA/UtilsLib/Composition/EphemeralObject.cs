namespace PRIRORA.UtilsLib.Composition
{
    /// <summary>
    /// Base class of short-lived, disposable objects: builders, sessions and parts made for one
    /// job and disposed after it. Subclasses override Dispose(bool) and call the base member.
    /// </summary>
    public abstract class EphemeralObject : DisposableObject
    {
    }
}
