namespace PRIRORA.NetworkTypes
{
    using System.Runtime.Serialization;
    using ProtoBuf;

    /// <summary>
    /// Prepares a password text control: the client encrypts the text it enters with
    /// <see cref="Password"/> before sending it.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class EncryptedTextPrepareEventArgs : PrepareEventArgs
    {
        public EncryptedTextPrepareEventArgs()
        {
        }

        [ProtoMember(1)]
        [DataMember]
        public string Password { get; set; }
    }
}
