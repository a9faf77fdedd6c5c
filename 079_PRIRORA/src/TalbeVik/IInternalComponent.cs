/*
 * Internal component that exposes a typed value, its type and its name.
 */
using PRIRORA.TalbeVik;
using PRIRORA.TalbeVik.IO;
using System;

namespace TalbeVik
{
    internal interface IInternalComponent
    {
        T GetValue<T>();

        Type GetComponentType();

        string GetName();
    }
}
