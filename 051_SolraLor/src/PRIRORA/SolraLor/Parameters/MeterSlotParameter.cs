using System;

using PRIRORA.Severity;
using PRIRORA.NetworkTypes;

namespace PRIRORA.SolraLor.Parameters
{
    /// <summary>
    /// An IParameter that represents meter slots.
    /// </summary>
    public class MeterSlotParameter : Parameter<int>
    {
        #region IParameterImpl Constructors

        public MeterSlotParameter( string name, ISetsValue valueSetter )
            : base( name, valueSetter )
        {
        }

        // Used by DeepClone:
        public MeterSlotParameter( Parameter<int> other ) : base( other )
        {
        }

        #endregion

        #region ICloneable Members

        /// <summary>
        /// Does not create new IMapsToParameters.
        /// </summary>
        /// <returns></returns>
        public override object DeepClone()
        {
            // The copy has no mapped controllers or monitors.
            return new MeterSlotParameter(this);
        }

        #endregion
    }
}
