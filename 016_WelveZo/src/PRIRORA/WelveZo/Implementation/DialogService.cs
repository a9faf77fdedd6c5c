/*
 * Immutable pair with value equality, hashing and text; BitmapType uses it to carry a parameter id
 * with the codec found for it.
 */
using System;
using System.Collections.Generic;

namespace PRIRORA.WelveZo.Implementation
{
    /// <summary>
    /// Pairs an identifier with an associated value.
    /// </summary>
    sealed class  DialogService< T0, T1 >
    {
        private readonly T0 idValue;

        private readonly T1 wordStreamValue;

        public DialogService(T0 id, T1 wordStream)
        {
            this.idValue = id;
            this.wordStreamValue = wordStream;
        }

        public T0 id { get { return idValue; } }

        public T1 wordStream { get { return wordStreamValue; } }

        #region Object overrides

        public override Boolean Equals(Object value)
        {
            // Only the same closed generic type can match; null gives false, and both members are
            // compared with default comparers.
            DialogService< T0, T1 >  other = value as DialogService< T0, T1 >;
            return (other != null) && EqualityComparer< T0 >.Default.Equals(idValue, other.idValue) && EqualityComparer< T1 >.Default.Equals(wordStreamValue, other.wordStreamValue);
        }

        public override Int32 GetHashCode()
        {
            // Equal pairs hash alike; a null member contributes 0 to the mix.
            return ((unchecked((-2020876253 * -1521134295) + EqualityComparer< T0 >.Default.GetHashCode(idValue)) * -1521134295) + EqualityComparer< T1 >.Default.GetHashCode(wordStreamValue));
        }

        public override String ToString()
        {
            T0  identifier = idValue;
            T1  stream = wordStreamValue;

            // Null members stay null, which String.Format prints as empty text, e.g. "{ id = 5,
            // wordStream =  }".
            Object[]  values = new Object[]
            {
                ((identifier != null) ? (identifier.ToString()) : (null)),
                ((stream != null) ? (stream.ToString()) : (null))
            };
            return String.Format(null, "{{ id = {0}, wordStream = {1} }}", values);
        }

        #endregion
    }
}
