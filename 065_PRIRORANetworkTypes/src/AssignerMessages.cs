/*
 * Defines the payload that proxies and servers exchange: an AssignerBatchSend carries a list of
 * AssignerBatchElem items, and each concrete element type records one kind of event. The events
 * are creating or expiring a proxy control, sending an input value, returning a display or prepare
 * value, making an assignment, and reporting a new or expired function. Every type is marked for
 * both protobuf-net and DataContract serialization, so the base class names each subtype twice,
 * once with a ProtoInclude tag and once as a KnownType, letting a list typed as the base carry any
 * element kind. SendProxyInputBatchElem instances can be recycled through a shared static memory
 * pool.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Net.Sockets;
using ProtoBuf;

using PRIRORA.UtilsLib.MemoryPool;
using Utils;



namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Sent by proxies as a data buffer
    /// </summary>
    [ProtoContract]
    [DataContract]
    public class AssignerBatchSend
    {
        /// <summary>
        /// The list itself is the serialized member, stored as protobuf field 1; the parameterless
        /// constructor leaves it null, so Batch returns null until a deserializer or the other
        /// constructor fills it.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        private List<AssignerBatchElem> m_batch;

        /// <summary>
        /// Keeps the caller's list reference rather than copying it, so later changes to that list
        /// show up in Batch and in what gets serialized.
        /// </summary>
        public AssignerBatchSend(List<AssignerBatchElem> batch)
        {
            m_batch = batch;
        }

        public AssignerBatchSend()
        {
        }

        public List<AssignerBatchElem> Batch
        {
            get
            {
                return m_batch;
            }
        }
    }

    /// <summary>
    /// The ProtoInclude tags 100 to 107 are written on the wire to say which subtype follows, so
    /// each tag must stay paired with the same type on both ends and must not reuse the base's own
    /// field number 1; a new element type needs both a ProtoInclude with an unused tag and a
    /// matching KnownType, or it cannot travel inside a batch.
    /// </summary>
    [ProtoContract]
    [DataContract]
    [ProtoInclude(100, typeof(CreateProxyControlBatchElem))]
    [ProtoInclude(101, typeof(EpireProxyControlBatchElem))]
    [ProtoInclude(102, typeof(SendProxyInputBatchElem))]
    [ProtoInclude(103, typeof(ReturnProxyDisplayBatchElem))]
    [ProtoInclude(104, typeof(MakeAssignmentBatchElem))]
    [ProtoInclude(105, typeof(ReturnNewFunctionAddedElem))]
    [ProtoInclude(106, typeof(ReturnProxyPrepareAndControlInfoBatchElem))]
    [ProtoInclude(107, typeof(ReturnExpiredFunctionHandleBatchElem))]
    [KnownType(typeof(CreateProxyControlBatchElem))]
    [KnownType(typeof(EpireProxyControlBatchElem))]
    [KnownType(typeof(SendProxyInputBatchElem))]
    [KnownType(typeof(ReturnProxyDisplayBatchElem))]
    [KnownType(typeof(MakeAssignmentBatchElem))]
    [KnownType(typeof(ReturnNewFunctionAddedElem))]
    [KnownType(typeof(ReturnProxyPrepareAndControlInfoBatchElem))]
    [KnownType(typeof(ReturnExpiredFunctionHandleBatchElem))]
    public class AssignerBatchElem
    {
        public AssignerBatchElem()
        {
        }

        /// <summary>
        /// Used to remove old input events
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        public long AddTime { get; set; }


        /// <summary>
        /// Subclass ToString overrides build on this, so each element's text starts with its
        /// runtime type name and AddTime before its own fields.
        /// </summary>
        public override string ToString()
        {
            return base.ToString() + " AddTime:" + AddTime;
        }
    }

    [ProtoContract]
    [DataContract]
    public class CreateProxyControlBatchElem : AssignerBatchElem
    {
        public CreateProxyControlBatchElem(int functionHandle,FunctionId functionId)
        {
            FunctionHandle = functionHandle;
            FunctionId = functionId;
        }

        public CreateProxyControlBatchElem()
        {
        }

        /// <summary>
        /// Field numbers in a subclass are counted apart from the base class's numbers, since
        /// protobuf-net nests each subtype's members under its include tag, so FunctionHandle
        /// reusing 1 does not clash with AddTime.
        /// </summary>
        [ProtoMember(1)]
        [DataMember]
        public int FunctionHandle { get; set; }

        [DataMember]
        [ProtoMember(2)]
        public FunctionId FunctionId { get; set; }


        public override string ToString()
        {
            return base.ToString() + " FunctionHandle:" + FunctionHandle  + " FunctionId:[" + FunctionId + "]";
        }
    }

    [ProtoContract]
    [DataContract]
    public class EpireProxyControlBatchElem : AssignerBatchElem
    {
        public EpireProxyControlBatchElem(int controlHandle,int functionHandle, FunctionId functionId)
        {
            ControlHandle = controlHandle;
            FunctionHandle = functionHandle;
            FunctionId = functionId;
        }

        public EpireProxyControlBatchElem()
        {
        }

        [ProtoMember(1)]
        [DataMember]
        public int ControlHandle { get; set; }

        [ProtoMember(2)]
        [DataMember]
        public int FunctionHandle { get; set; }

        [DataMember]
        [ProtoMember(3)]
        public FunctionId FunctionId { get; set; }

        public override string ToString()
        {
            return base.ToString() + "ControlHandle:" + ControlHandle + " FunctionHandle:" + FunctionHandle + " FunctionId:[" + FunctionId + "]"; 
        }
    }

    [ProtoContract]
    [DataContract]
    public class SendProxyInputBatchElem : AssignerBatchElem, IMemoryPoolable
    {
        public SendProxyInputBatchElem(){
        }

        #region "MemoryPool"
        /// <summary>
        /// Static, so every instance and every caller of this type shares the one pool that Free
        /// returns objects to.
        /// </summary>
        private static readonly MemoryPool<SendProxyInputBatchElem> s_memoryPool = new MemoryPool<SendProxyInputBatchElem>(true);
        /// <summary>
        /// Try and use a shared object to avoid redundant garbage+creation
        /// </summary>
        public static MemoryPool<SendProxyInputBatchElem> MemoryPool
        {
            get { return s_memoryPool; }
        }

        /// <summary>Reset the object to its default state</summary>
        public void Reset()
        {
            // Clears all three serialized values, including the base's AddTime, so a recycled
            // instance carries nothing from its previous use; setting Value to null also drops the
            // reference to the earlier input.
            ControlHandle = 0;
            Value = null;
            AddTime = 0;
        }

        /// <summary>Free this object so that it can be re-used</summary>
        public void Free()
        {
            // Hands this instance back to the shared pool, so the caller should treat it as no
            // longer its own after the call.
            SendProxyInputBatchElem.MemoryPool.Free(this);
        }
        #endregion

        [ProtoMember(1)]
        [DataMember]
        public int ControlHandle { get; set; }

        [ProtoMember(2)]
        [DataMember]
        public ValueEventArgs Value { get; set; }

        public override string ToString()
        {
            return base.ToString() + " ControlHandle:" + ControlHandle + " InputValue:[" + Value + "]";        
        }
    }

    /// <summary>
    /// Has no convenience constructor, so senders fill FunctionId, FunctionLocation and ControlId
    /// through the setters; any left unset are sent at their defaults.
    /// </summary>
    [ProtoContract]
    [DataContract]
    public class MakeAssignmentBatchElem : AssignerBatchElem
    {
        public MakeAssignmentBatchElem()
        {
        }

        [ProtoMember(1)]
        [DataMember]
        public FunctionId FunctionId { get; set; }

        [ProtoMember(2)]
        [DataMember]
        public AssignerFunctionLocation FunctionLocation { get; set; }

        [DataMember]
        [ProtoMember(3)]
        public ControlId ControlId { get; set; }


        public override string ToString()
        {
            return base.ToString() + " FunctionId:[" + FunctionId + "] FunctionLocation:[" + FunctionLocation + "] ControlId:[" + ControlId + "]";
        }
    }

    [ProtoContract]
    [DataContract]
    public class ReturnProxyDisplayBatchElem : AssignerBatchElem
    {
        /// <summary>
        /// State lives in private fields that carry the serialization attributes, so the properties
        /// below can stay read-only while serializers still read and write the values directly.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        private int m_functionHandle;

        [DataMember]
        [ProtoMember(2)]
        private ValueEventArgs m_display;

        public ReturnProxyDisplayBatchElem(int functionHandle, ValueEventArgs display)
        {
            m_functionHandle = functionHandle;
            m_display = display;
        }

        /// <summary>
        /// Lets serializers create an instance before setting the private fields; built this way,
        /// FunctionHandle reads 0 and Display reads null until data is filled in.
        /// </summary>
        public ReturnProxyDisplayBatchElem()
        {
        }

        public int FunctionHandle
        {
            get { return m_functionHandle; }
        }

        public ValueEventArgs Display
        {
            get { return m_display; }
        }


        public override string ToString()
        {
            return base.ToString() + " FunctionHandle:[" + FunctionHandle + "] DisplayValue:[" + Display + "]";
        }
    }

    [ProtoContract]
    [DataContract]
    public class ReturnProxyPrepareAndControlInfoBatchElem : AssignerBatchElem
    {
        [ProtoMember(1)]
        [DataMember]
        private int m_functionHandle;

        [ProtoMember(2)]
        [DataMember]
        private int m_controlHandle;

        /// <summary>
        /// Prepare is protobuf field 3 after the two handles; as with the other return elements,
        /// values are set only through the constructor or by deserialization.
        /// </summary>
        [DataMember]
        [ProtoMember(3)]
        private PrepareEventArgs m_prepare;

        public ReturnProxyPrepareAndControlInfoBatchElem(int functionHandle, int controlHandle, PrepareEventArgs prepare)
        {
            m_functionHandle = functionHandle;
            m_controlHandle = controlHandle;
            m_prepare = prepare;
        }

        public ReturnProxyPrepareAndControlInfoBatchElem()
        {
        }

        public int FunctionHandle
        {
            get { return m_functionHandle; }
        }

        public int ControlHandle
        {
            get { return m_controlHandle; }
        }

        public PrepareEventArgs Prepare
        {
            get { return m_prepare; }
        }


        public override string ToString()
        {
            return base.ToString() + " FunctionHandle:" + FunctionHandle + " ControlHandle:" + ControlHandle + " Prepare:[" + Prepare + "]";
        }
    }


    /// <summary>
    /// Only the FunctionId travels in this element, set through its public setter since no
    /// constructor takes it.
    /// </summary>
    [ProtoContract]
    [DataContract]
    public class ReturnNewFunctionAddedElem : AssignerBatchElem
    {
        public ReturnNewFunctionAddedElem()
        {
        }

        [DataMember]
        [ProtoMember(1)]
        public FunctionId FunctionId { get; set; }

        public override string ToString()
        {
            return base.ToString() + " FunctionId:[" + FunctionId + "]";
        }
    }

    [ProtoContract]
    [DataContract]
    public class ReturnExpiredFunctionHandleBatchElem : AssignerBatchElem
    {
        [DataMember]
        [ProtoMember(1)]
        private int m_functionHandle;

        [ProtoMember(2)]
        [DataMember]
        private int m_controlHandle;

        /// <summary>
        /// Both handles are fixed at construction; the default constructor leaves them at 0 for
        /// deserialization to fill.
        /// </summary>
        public ReturnExpiredFunctionHandleBatchElem(int functionHandle, int controlHandle)
        {
            m_functionHandle = functionHandle;
            m_controlHandle = controlHandle;
        }


        public ReturnExpiredFunctionHandleBatchElem()
        {
        }

        public int FunctionHandle
        {
            get { return m_functionHandle; }
        }

        public int ControlHandle
        {
            get { return m_controlHandle; }
        }

        public override string ToString()
        {
            return base.ToString() + " FunctionHandle:" + FunctionHandle + " ControlHandle:" + ControlHandle;
        }
    }
}
