/*
 * Builds a SubHostIdProvider named "IoDevice" that maps the name of each SubHostId enum member to
 * its numeric value, cast to ushort.
 */
using System;
using System.Collections.Generic;
using PRIRORA.IODevice;
using PRIRORA.SolraLor.Domains;

namespace PRIRORA.TempestDante.IODevice
{
    public static class IoDeviceSubHostIdProvider
    {
        public static SubHostIdProvider Build()
        {
            var entries = new Dictionary<string, ushort>();
            foreach (SubHostId v in Enum.GetValues(typeof(SubHostId)))
            {
                var name = Enum.GetName(typeof(SubHostId), v);
                // If two members share a value, GetName returns the same name for both, and Add
                // throws on the duplicate key.
                if (!string.IsNullOrEmpty(name))
                    entries.Add(name, (ushort) v);
            }
            return new SubHostIdProvider("IoDevice", entries);
        }
    }
}
