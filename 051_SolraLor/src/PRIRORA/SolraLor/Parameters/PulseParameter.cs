/*
 * Boolean parameter shown as a switch, cloned through a copy constructor that shares the
 * original's value source.
 */
using System.Runtime.Serialization;
using PRIRORA.NetworkTypes;

namespace PRIRORA.SolraLor.Parameters
{
    [DataContract]
    public sealed class PulseParameter : Parameter<bool>
    {
        public PulseParameter(string name, ISetsValue valueSetter)
            : base(name, valueSetter)
        {
            DisplayAs = DisplayAs.DisplayAsSwitch;
        }

        public PulseParameter(PulseParameter other)
            : base(other)
        {
        }

        public override object DeepClone()
        {
            // The clone follows the same value source as this parameter.
            return new PulseParameter(this);
        }
    }
}
