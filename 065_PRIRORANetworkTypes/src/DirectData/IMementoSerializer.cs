/*
 * Turns a ProjectItemMemento into bytes and back, and reports through Scheme which
 * MementoSerializationScheme the implementation uses.
 */
namespace PRIRORA.NetworkTypes.DirectData
{
    public interface IMementoSerializer
    {
        byte[] Serialize(ProjectItemMemento memento);
        ProjectItemMemento Deserialize(byte[] data);

        MementoSerializationScheme Scheme { get; }      
    }
}
