/*
 * Event data pairing a GPIO port id with a GpioCollection of states. The port id goes under tag 1
 * and the collection under tag 2, whatever order the fields are declared in.
 */
using System;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.GpioLib
{
    [DataContract]
    [ProtoContract]
    public class GpiStatesEventArgs : EventArgs
    {
        [DataMember]
        [ProtoMember(2)]
        private GpioCollection m_gpioCollection;

        [DataMember]
        [ProtoMember(1)]
        private int m_gpioPortUid;

        public GpiStatesEventArgs(GpioCollection states)
        {
            // Sets only the collection; GpioPortUid stays 0.
            m_gpioCollection = states;
        }

        public GpiStatesEventArgs(int gpioPortUid, GpioCollection gpioCollection)
        {
            // Both values are stored as given, without checks.
            m_gpioPortUid = gpioPortUid;
            m_gpioCollection = gpioCollection;
        }

        public GpiStatesEventArgs()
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
