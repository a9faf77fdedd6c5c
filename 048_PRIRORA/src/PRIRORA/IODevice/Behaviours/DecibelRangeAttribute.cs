/*
 * Abstract attribute base whose subclasses build a DecibelRange for the marked member; the initial
 * value is null unless a subclass overrides it.
 */
using System;
using PRIRORA.SolraLor.Parameters;

namespace PRIRORA.IODevice.Behaviours
{
    [AttributeUsage(AttributeTargets.All)]
    public abstract class DecibelRangeAttribute : Attribute
    {
        public abstract DecibelRange BuildRange();

        public virtual float? InitialValue
        {
            get
            {
                return null;
            }
        }
    }
}
