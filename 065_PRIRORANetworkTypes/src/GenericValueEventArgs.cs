/*
 * Carries an arbitrary object by storing its BinaryFormatter bytes in m_Data, which is the only
 * serialised member. The object itself is cached in m_Value. Setting Value serialises at once,
 * while reading it deserialises lazily from the bytes on first use after a message arrives.
 */
namespace PRIRORA.NetworkTypes
{
    using System;
    using System.IO;
    using System.Runtime.Serialization;
    using System.Runtime.Serialization.Formatters.Binary;
    using ProtoBuf;

    [ProtoContract]
    [DataContract]
    public class GenericValueEventArgs : ValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        private byte[] m_Data;

        /// <summary>
        /// Not serialised, so on a received message it starts null and is filled in by the getter.
        /// </summary>
        private object m_Value;

        // Serialisation constructor.
        public GenericValueEventArgs()
        {
            m_Data = Array.Empty<byte>();
        }

        public GenericValueEventArgs(object value)
        {
            Value = value;
        }

        public object Value
        {
            get
            {
                // Null or empty bytes, including those of a default-constructed instance, read as
                // null.
                if (m_Data == null || m_Data.Length == 0)
                    return null;

                if (m_Value != null)
                    return m_Value;

                try
                {
                    // Deserialisation errors surface as an InvalidOperationException wrapping the
                    // original exception.
                    IFormatter formatter = new BinaryFormatter();
                    using (var stream = new MemoryStream(m_Data, false))
                    {
                        m_Value = formatter.Deserialize(stream);
                    }

                    return m_Value;
                }
                catch (Exception exception)
                {
                    throw new InvalidOperationException("GenericValueEventArgs Deserialize error.", exception);
                }
            }
            set
            {
                // Clearing the bytes first means a null assignment leaves both fields null.
                m_Data = null;

                if (value == null)
                {
                    m_Value = null;
                    return;
                }

                m_Value = value;

                try
                {
                    // BinaryFormatter needs every type in the object graph to be marked
                    // serialisable. Any failure is rethrown as an InvalidOperationException.
                    IFormatter formatter = new BinaryFormatter();
                    using (var stream = new MemoryStream())
                    {
                        formatter.Serialize(stream, value);
                        m_Data = stream.ToArray();
                    }
                }
                catch (Exception exception)
                {
                    throw new InvalidOperationException("GenericValueEventArgs Serialize error.", exception);
                }
            }
        }

        public override string ToString()
        {
            return base.ToString() + " " + ToDisplayString();
        }

        public override string ToDisplayString()
        {
            return Value != null ? Value.ToString() : "NULL";
        }
    }
}
