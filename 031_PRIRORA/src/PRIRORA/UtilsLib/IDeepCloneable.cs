namespace PRIRORA.UtilsLib
{
    /// <summary>
    /// An object that can copy itself together with everything it owns.
    /// </summary>
    public interface IDeepCloneable
    {
        object DeepClone();
    }
}
