/*
 * Event data pairing a GPIO port id with a GpioCollection of states, with the port id under tag 1
 * and the collection under tag 2.
 */
using System;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.GpioLib
{
    [DataContract]
    [ProtoContract]
    public class GpoStatesEventArgs : EventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        private int m_gpioPortUid;

        [DataMember]
        [ProtoMember(2)]
        private GpioCollection m_gpioCollection;

        public GpoStatesEventArgs(GpioCollection states)
        {
            // Sets only the collection; GpioPortUid stays 0.
            m_gpioCollection = states;
        }

        public GpoStatesEventArgs(int gpioPortUid, GpioCollection gpioCollection)
        {
            // Both values are stored as given, without checks.
            m_gpioPortUid = gpioPortUid;
            m_gpioCollection = gpioCollection;
        }

        public GpoStatesEventArgs()
        {
        }

        public int GpioPortUid
        {
            get { return m_gpioPortUid; }
        }

        public GpioCollection GpioCollection
        {
            get { return m_gpioCollection; }
        }
    }
}
