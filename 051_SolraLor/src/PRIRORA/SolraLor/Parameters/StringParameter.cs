/*
 * Parameter for string values, shown as a string and cloned only through DeepClone because the
 * copy constructor is private.
 */
using System.Runtime.Serialization;
using PRIRORA.NetworkTypes;


namespace PRIRORA.SolraLor.Parameters
{
    [DataContract]
    public sealed class StringParameter : Parameter<string>
    {
        public StringParameter(string name, ISetsValue valueSetter)
            : base(name, valueSetter)
        {
            DisplayAs = DisplayAs.DisplayAsString;
        }

        private StringParameter(StringParameter other)
            : base(other)
        {
        }

        public override object DeepClone()
        {
            // The copy shares this parameter's value source.
            return new StringParameter(this);
        }
    }
}
