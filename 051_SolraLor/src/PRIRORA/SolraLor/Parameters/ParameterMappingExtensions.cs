/*
 * Extension methods that bind mapping objects to parameters by matching each object's key against
 * the last dot-separated segment of the parameter names. They also detach or refresh those
 * bindings through each object's current Parameter. Attach, Detach and RefreshAttachment hand the
 * real work to the Parameter methods of the same name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor.Permissions;

namespace PRIRORA.SolraLor.Parameters
{
    public static class ParameterMappingExtensions
    {
        internal static bool Attach
            (
                this IEnumerable<IMapsToParameter> mappingObjects,
                Parameter[] parameters,
                ControlLevel controlLevel
            )
        {
            // Keyed on the short name; several parameters may share the same last name segment.
            var activeParams = parameters.Select(p => new KeyValuePair<string, Parameter>(p.GetNameForMapping(), p)).ToList();

            // Objects already bound to a parameter are skipped, so repeated calls only try to
            // place the unbound ones.
            foreach (var mappingObject in mappingObjects.Where(o => o.Parameter == null))
            {
                var mappingKey = mappingObject.MappingKey;
                var families = mappingKey.Families;
                // A parameter qualifies when its Family passes the key's Families flag check and
                // its short name equals the key name; the first qualifying parameter wins.
                var mapped = (from p in activeParams
                    where families.HasBitFlag(p.Value.Family) && mappingKey.Name == p.Key
                    orderby p.Key.Length descending
                    select p.Value).FirstOrDefault();
                if (mapped != null)
                    mapped.Attach(mappingObject, controlLevel);
            }
            // The result is true whether or not any object was attached.
            return true;
        }

        internal static bool Detach(this IEnumerable<IMapsToParameter> mappingObjects)
        {
            foreach (var mappingObject in mappingObjects)
            {
                var mapped = mappingObject.Parameter;
                mapped?.Detach(mappingObject);
            }
            return true;
        }

        internal static bool RefreshAttachment(this IEnumerable<IMapsToParameter> mappingObjects, ControlLevel controlLevel)
        {
            foreach (var mappingObject in mappingObjects)
            {
                var parameter = mappingObject.Parameter;
                parameter?.RefreshAttachment(mappingObject, controlLevel);
            }
            return true;
        }

        public static string GetNameForMapping(this Parameter parameter)
        {
            var name = parameter.Name;
            // For "Group.Sub.Gain" the last dot is at index 9, so offset is 10 and length is 4,
            // giving "Gain"; a name with no dot is returned whole.
            var startIndex = name.LastIndexOf('.');
            var offset = startIndex != -1 ? startIndex + 1 : 0;
            var length = name.Length - offset;
            return name.Substring(offset, length);
        }
    }
}
