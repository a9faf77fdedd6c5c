/*
 * Carries an integer travel range, TravelMin and TravelMax, serialised under tags 1 and 2 and
 * shown in ToString.
 */
namespace PRIRORA.NetworkTypes
{
    using System.Runtime.Serialization;
    using ProtoBuf;

    [DataContract]
    [ProtoContract]
    public class IntPrepareEventArgs : PrepareEventArgs
    {
        #region Constructors and Destructor

        /// <summary>
        /// Both ends start at 0, giving a range of 0 to 0 until they are set.
        /// </summary>
        public IntPrepareEventArgs()
        {
            TravelMin = 0;
            TravelMax = 0;
        }

        #endregion Constructors and Destructor

        #region Access Functions

        [ProtoMember(1)]
        [DataMember]
        public int TravelMin { get; set; }

        [ProtoMember(2)]
        [DataMember]
        public int TravelMax { get; set; }

        #endregion Access Functions

        public override string ToString()
        {
            return base.ToString() + " Min=" + TravelMin + " Max=" + TravelMax;
        }
    }
}
