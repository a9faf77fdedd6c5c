/*
 * Declares a contract for objects that expose a readable and writable status text.
 */
namespace PRIRORA.SerialFramework
{
    public interface IStatusListener
    {
        string StatusString { get; set; }
    }
}
