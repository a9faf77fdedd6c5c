/*
 * Boolean parameter variant that adds no behaviour of its own beyond its base; DeepClone builds a
 * copy through the private copy constructor.
 */
using System.Runtime.Serialization;


namespace PRIRORA.SolraLor.Parameters
{
    [DataContract]
    public sealed class SwitchWithMomentaryParameter : BoolParameter
    {
        public SwitchWithMomentaryParameter(string name, ISetsValue valueSetter)
            : base(name, valueSetter)
        {
        }

        private SwitchWithMomentaryParameter(SwitchWithMomentaryParameter other)
            : base(other)
        {
        }

        public override object DeepClone()
        {
            return new SwitchWithMomentaryParameter(this);
        }
    }
}
