using System;
using PRIRORA.Severity;
using PRIRORA.NetworkTypes;

namespace PRIRORA.SolraLor.Parameters
{
    /// <summary>
    /// An IParameter that provides access to an int.
    /// </summary>
    public sealed class IntParameter : Parameter<int>
    {   
        #region IParameterImpl Constructors

        public IntParameter( string name, ISetsValue valueSetter ) : base( name, valueSetter )
        {
        }

        // Used by DeepClone:
        public IntParameter( Parameter<int> other ) : base( other )
        {
        }

        #endregion

        #region ICloneable Members

        /// <summary>
        /// Does not create a new IMapsToParameters.
        /// </summary>
        /// <returns></returns>
        public override object DeepClone()
        {
            // The copy shares no mapped controllers or monitors with its source.
            return new IntParameter(this);
        }

        #endregion
    }
}
