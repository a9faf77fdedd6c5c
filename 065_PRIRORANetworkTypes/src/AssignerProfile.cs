using System.Linq;
using System.Runtime.Serialization;




namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Class to profile the messaging timing
    /// Define times throughout the loop
    /// </summary>
    [DataContract]
    public class AssignerProfile
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public AssignerProfile()
        {
        }
        #region Public properites

        /// <summary>
        /// Send call return time
        /// </summary>
        [DataMember]
        public long SendTime { get; set; }
        /// <summary>
        /// Add to batch time
        /// </summary>
        [DataMember]
        public long AddToBatchTime { get; set; }
        /// <summary>
        /// tx time in client
        /// </summary>
        [DataMember]
        public long SendBatchTxTime { get; set; }
        /// <summary>
        /// rx time in server (loop monitoring time)
        /// </summary>
        [DataMember]
        public long SendBatchRxTime { get; set; }
        /// <summary>
        /// Time when the input has been called
        /// </summary>
        [DataMember]
        public long InputTime { get; set; }
        /// <summary>
        /// Distance between BatchRxTime and OutputTime
        /// </summary>
        [DataMember]
        public long SendToDisplaysTime { get; set; }
        /// <summary>
        /// Add to return queue time
        /// </summary>
        [DataMember]
        public long AddToReturnBatchTime { get; set; }
        /// <summary>
        /// tx time in server
        /// </summary>
        [DataMember]
        public long ReturnBatchTxTime { get; set; }
        /// <summary>
        /// rx time in client (ListenerThread)
        /// </summary>
        [DataMember]
        public long ReturnBatchRxTime { get; set; }
        /// <summary>
        /// Size of the return batch from the server
        /// </summary>
        [DataMember]
        public int ReturnBatchSize { get; set; }

        /// <summary>
        /// Send batch size
        /// </summary>
        [DataMember]
        public int SendBatchSize { get; set; }
        #endregion
    }
}
