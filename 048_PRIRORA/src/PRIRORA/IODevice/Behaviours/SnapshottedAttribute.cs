/*
 * Marker with no data; ParameterFactory makes a parameter that carries it snapshottable.
 */
using System;

namespace PRIRORA.IODevice.Behaviours
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public class SnapshottedAttribute : Attribute
    {
    }
}
