/*
 * Abstract network-helper base whose DeepClone always throws NotSupportedException.
 */
using System;

namespace Utils
{
    abstract class NetworkHelper : PRIRORA.UtilsLib.IDeepCloneable
    {
        protected NetworkHelper() {}

        public object DeepClone() { throw new NotSupportedException(); }
    }
}
