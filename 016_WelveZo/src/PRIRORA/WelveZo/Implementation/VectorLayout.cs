/*
 * Immutable pair of a device name and device id with value-based equality, hashing and text, so
 * two instances with equal contents compare and hash as equal.
 */
using System;
using System.Collections.Generic;

namespace PRIRORA.WelveZo.Implementation
{
    /// <summary>
    /// A layout is a combination of a device name and a device ID.
    /// </summary>
    sealed class  VectorLayout< T0, T1 >
    {
        private readonly T0 deviceNameValue;

        private readonly T1 deviceIdValue;

        public VectorLayout(T0 deviceName, T1 deviceId)
        {
            this.deviceNameValue = deviceName;
            this.deviceIdValue = deviceId;
        }

        public T0 deviceName { get { return deviceNameValue; } }

        public T1 deviceId { get { return deviceIdValue; } }

        #region Object overrides

        public override Boolean Equals(Object value)
        {
            // Only the same closed generic type can match; null gives false, and both members are
            // compared with their default comparers.
            VectorLayout< T0, T1 >  other = value as VectorLayout< T0, T1 >;
            return (other != null) && EqualityComparer< T0 >.Default.Equals(deviceNameValue, other.deviceNameValue) && EqualityComparer< T1 >.Default.Equals(deviceIdValue, other.deviceIdValue);
        }

        public override Int32 GetHashCode()
        {
            // Equal pairs hash alike, and a null member contributes 0 to the result.
            return ((unchecked((-129746364 * -1521134295) + EqualityComparer< T0 >.Default.GetHashCode(deviceNameValue)) * -1521134295) + EqualityComparer< T1 >.Default.GetHashCode(deviceIdValue));
        }

        public override String ToString()
        {
            T0  name = deviceNameValue;
            T1  id = deviceIdValue;

            // Null members stay null, which String.Format prints as empty text, e.g. "{ deviceName
            // = dev, deviceId =  }".
            Object[]  values = new Object[]
            {
                ((name != null) ? (name.ToString()) : (null)),
                ((id != null) ? (id.ToString()) : (null))
            };
            return String.Format(null, "{{ deviceName = {0}, deviceId = {1} }}", values);
        }

        #endregion
    }
}
