using WelveZo;
using PRIRORA.WelveZo.Annotations;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.WelveZo
{
    /// <summary>
    /// Helper class for the generated ParameterId enum type.
    /// </summary>
    public static class ParameterIdHelpers
    {
        /// <summary>
        /// All sets are built once from enum attributes in the static initialiser; a failing
        /// attribute read makes the whole type unusable through TypeInitializationException.
        /// </summary>
        private static readonly HashSet<ParameterId> allValues = new HashSet<ParameterId>(Enum.GetValues(typeof(ParameterId)).Cast<ParameterId>());
        /// <summary>
        /// Entries without the attribute give a null Value and are skipped, as are those set to
        /// false.
        /// </summary>
        private static readonly HashSet<ParameterId> perChannel = new HashSet<ParameterId>(
            AttributeHelpers.GetFromEnumEntries<ParameterId, PerChannelAttribute>()
                            .Where(entry => entry.Value != null && entry.Value.IsPerChannel)
                            .Select(entry => entry.Key));
        private static readonly HashSet<ParameterId> dereferencedByOwnershipDomain = new HashSet<ParameterId>(
            AttributeHelpers.GetFromEnumEntries<ParameterId, DereferencedByOwnershipDomainAttribute>()
                            .Where(entry => entry.Value != null && entry.Value.IsDereferencedByOwnershipDomain)
                            .Select(entry => entry.Key));
        private static readonly HashSet<ParameterId> usesStatelessStream = new HashSet<ParameterId>(
            AttributeHelpers.GetFromEnumEntries<ParameterId, StatelessStreamAttribute>()
                            .Where(entry => entry.Value != null && entry.Value.IsStatelessStream)
                            .Select(entry => entry.Key));
        private static readonly HashSet<ParameterId> shouldBypassBuffering = new HashSet<ParameterId>(
            AttributeHelpers.GetFromEnumEntries<ParameterId, BypassBufferingAttribute>()
                .Where(entry => entry.Value != null && entry.Value.ShouldBypassBuffering)
                .Select(entry => entry.Key));
        /// <summary>
        /// Flags parameters that signal a user reset, not parameters whose values can be reset.
        /// </summary>
        private static readonly HashSet<ParameterId> isResettable = new HashSet<ParameterId>(
            AttributeHelpers.GetFromEnumEntries<ParameterId, ResettableAttribute>()
                            .Where(entry => entry.Value != null && entry.Value.IsResettable)
                            .Select(entry => entry.Key));
        // This array determines the order to get/set parameters on the device when bringing it up.
        // Each parameter must come after all the values it depends on.
        private static readonly ParameterId[] dependencyOrdered = new Dependencies().ToArray();

        /// <summary>
        /// The full set of defined Parameter IDs.
        /// </summary>
        /// <remarks>Not guaranteed to be in the same order as defined
        /// in the API, in particular it will probably be in a different
        /// relative order to <see cref="DependencyOrdered"/>
        /// </remarks>
        public static IEnumerable<ParameterId> Defined { get { return allValues; } }

        /// <summary>
        /// The set of all Parameter IDs that are dereferenced by their
        /// channel number.
        /// </summary>
        /// <remarks>Not guaranteed to be in the same order as defined
        /// in the API, in particular it will probably be in a different
        /// relative order to <see cref="DependencyOrdered"/>
        /// </remarks>
        public static IEnumerable<ParameterId> PerChannel { get { return perChannel; } }

        /// <summary>
        /// The set of all Parameter IDs that are dereferenced by a domain.
        /// </summary>
        /// <remarks>Not guaranteed to be in the same order as defined
        /// in the API, in particular it will probably be in a different
        /// relative order to <see cref="DependencyOrdered"/>
        /// </remarks>
        public static IEnumerable<ParameterId> OwnershipDomainDereferenced { get { return dereferencedByOwnershipDomain; } }

        /// <summary>
        /// The order to get/set parameters on the device when bringing it
        /// online.  Each Parameter ID must come after all the values it
        /// depends on.
        /// </summary>
        public static IEnumerable<ParameterId> DependencyOrdered { get { return dependencyOrdered; } }

        /// <summary>
        /// Returns an enumeration of the <see cref="ParameterId"/> values that <paramref name="parameterId"/> depends on.
        /// </summary>
        public static IEnumerable<ParameterId> GetDependencies(ParameterId parameterId)
        {
            // Never null: parameters with no Dependency attributes yield an empty sequence.
            return Dependencies.GetDependencies(parameterId);
        }

        /// <summary>
        /// Is parameterId one of the <see cref="ParameterId"/>s that are defined generated enum type.
        /// </summary>
        public static bool IsDefined(this ParameterId parameterId)
        {
            // Guards against integers cast to ParameterId that name no enum member.
            return allValues.Contains(parameterId);
        }

        /// <summary>
        /// Is parameterId dereferenced by the parameter's channel number?
        /// </summary>
        public static bool IsDereferencedByChannel(this ParameterId parameterId)
        {
            return perChannel.Contains(parameterId);
        }

        /// <summary>
        /// Is parameterId dereferenced by the parameter's ownership domain number?
        /// </summary>
        public static bool IsDereferencedByOwnershipDomain(this ParameterId parameterId)
        {
            return dereferencedByOwnershipDomain.Contains(parameterId);
        }

        /// <summary>
        /// Is this a parameter that doesn't rely on the device's notion of stateful
        /// streaming?
        /// </summary>
        public static bool UsesStatelessStream(this ParameterId parameterId)
        {
            return usesStatelessStream.Contains(parameterId);
        }

        /// <summary>
        /// Should requests for this specific parameter bypass buffering?
        /// </summary>
        /// <param name="parameterId">The parameter under consideration</param>
        /// <returns>Whether or not the parameter should bypass buffering</returns>
        public static bool ShouldBypassBuffering(this ParameterId parameterId)
        {
            return shouldBypassBuffering.Contains(parameterId);
        }

        /// <summary>
        /// Is this a parameter that indicates a user has invoked a reset on some set of Dante configuration state?
        /// </summary>
        public static bool IsResettable(this ParameterId parameterId)
        {
            return isResettable.Contains(parameterId);
        }

        /// <summary>
        /// Sums every WorkCost attribute on the member; with none it uses the default. For example,
        /// costs of 20 and 30 give 50.
        /// </summary>
        public static uint CalculateWorkCostInMs(this ParameterId parameterId)
        {
            var m = parameterId;
            UInt32 workCostInMs = 0;
            // Reflection runs on every call; GetField returns null for an undefined value, so this
            // throws NullReferenceException for one.
            WorkCostAttribute[] workCostAttributes = m.GetType().GetField(m.ToString()).GetCustomAttributes(typeof(WorkCostAttribute), true).OfType<WorkCostAttribute>().ToArray();

            if (workCostAttributes.Length != 0)
            {
                foreach (WorkCostAttribute attribute in workCostAttributes)
                {
                    // Unsigned addition that wraps silently in the default unchecked context.
                    workCostInMs += attribute.WorkCostInMs;
                }
            }
            else
            {
                workCostInMs += WorkCostAttribute.DefaultWorkCostMs;
            }

            return workCostInMs;
        }
    }
}
