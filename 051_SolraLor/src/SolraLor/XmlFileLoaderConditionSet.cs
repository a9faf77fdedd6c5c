/*
 * Immutable pair read through transparentIdentifier and reverseMappedAddress. Equality and hashing
 * use both members, so instances can be used as keys in hashed collections.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace SolraLor
{
    internal sealed class XmlFileLoaderConditionSet<T0, T1>
    {
        public XmlFileLoaderConditionSet(T0 wrapperLength, T1 wrapperAvailable)
        {
            this.wrapperLength = wrapperLength;
            this.wrapperAvailable = wrapperAvailable;
        }

        public T0 transparentIdentifier
        {
            get
            {
                return wrapperLength;
            }
        }

        public T1 reverseMappedAddress
        {
            get
            {
                return wrapperAvailable;
            }
        }

        public override bool Equals(object value)
        {
            XmlFileLoaderConditionSet<T0, T1> a = value as XmlFileLoaderConditionSet<T0, T1>;
            // Returns false for null or another type. Otherwise both members are compared with
            // their default comparers.
            return a != null && EqualityComparer<T0>.Default.Equals(wrapperLength, a.wrapperLength) && EqualityComparer<T1>.Default.Equals(wrapperAvailable, a.wrapperAvailable);
        }

        public override int GetHashCode()
        {
            // Uses the same combining shape as Equals, over this type's own fixed seed, so equal
            // pairs always hash alike.
            return (unchecked(-1605070860 * -1521134295) + EqualityComparer<T0>.Default.GetHashCode(wrapperLength)) * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(wrapperAvailable);
        }

        public override string ToString()
        {
            // The first value is labelled with the literal text <>h__TransparentIdentifier0 rather
            // than transparentIdentifier. Output looks like { <>h__TransparentIdentifier0 = x,
            // reverseMappedAddress = y }.
            return string.Format(null, "{{ <>h__TransparentIdentifier0 = {0}, reverseMappedAddress = {1} }}", new object[]
            {
                wrapperLength,
                wrapperAvailable
            });
        }

        private readonly T0 wrapperLength;

        private readonly T1 wrapperAvailable;
    }
}
