using System;
using System.Linq;
using System.Text;
using System.Globalization;
using System.Runtime.Serialization;
using ProtoBuf;



namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// The generic message sent between the server programs to get the
    /// synchronisation
    /// </summary>    
    [ProtoContract]
    [DataContract]
    public class AssignerArgs : EventArgs, ICloneable
    {
        /// <summary>
        /// Empty sequence in the constructor
        /// </summary>
        public const int NoSequenceNo = -1;

        // to sync the senders and receivers
        private int m_sequenceNo = NoSequenceNo;

        /// <summary>
        /// Starts at the shared default id so an args object built with the empty constructor still
        /// names a surface.
        /// </summary>
        private short m_surfaceId = PRIRORA.NetworkTypes.SurfaceId.DefaultInternalIntId;
        /// <summary>
        /// Empty constructor
        /// </summary>
        public AssignerArgs()
            : base()
        {
        }

        /// <summary>
        /// The synchronisation sequence number
        /// </summary>
        [ProtoMember(1)]
        [DataMember]
        public int SequenceNo
        {
            get { return m_sequenceNo; }
            set { m_sequenceNo = value; }
        }

        /// <summary>
        /// Not marked as a proto or data member, so this value is not carried across the wire and a
        /// received copy holds the default.
        /// </summary>
        public short SurfaceId
        {
            get { return m_surfaceId; }
            set { m_surfaceId = value; }
        }

        /// <summary>Returns a string representation of the object</summary>
        public override string ToString()
        {
            StringBuilder result = new StringBuilder(base.ToString());
            result.Append(" ");
            // Cast so the surface is written through the SurfaceId type's own text form rather
            // than as a bare number.
            result.Append(((SurfaceId)SurfaceId));

            // The sequence number is left out of the text while it still holds the empty marker.
            if (m_sequenceNo != AssignerArgs.NoSequenceNo)
            {
                result.Append(" SequenceNo:");
                result.Append(SequenceNo.ToString(CultureInfo.InvariantCulture));
            }
            return result.ToString();
        }

        /// <summary>
        /// Clone the class
        /// </summary>
        /// <returns>A new instance containing the same settings</returns>
        public virtual object Clone()
        {
            // Shallow copy: reference-typed fields added in subclasses are shared between the
            // original and the clone.
            return MemberwiseClone();
        }
    }
}
