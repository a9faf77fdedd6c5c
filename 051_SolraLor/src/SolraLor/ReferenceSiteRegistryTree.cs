using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using PRIRORA.SolraLor.Groups;
using System.Linq;

namespace SolraLor
{
    /// <summary>
    /// Extension aspects for the NetTable type and related types.
    /// </summary>
    internal static class ReferenceSiteRegistryTree
    {
		/// <summary>
		/// Gets a collection of all Groups defined in the current Database.
		/// </summary>
		/// <returns>
		/// A <see cref="IEnumerable{IGroupable}"/> that provides access to all
		/// Groups defined in the Database provided by the
		/// <paramref name="netTable"/>.
		/// </returns>
		/// <param name="netTable">
		/// The <see cref="NetTable"/> that serves as the Database.
		/// </param>
		public static IEnumerable<IGroupable> JoinAspect(this NetTable netTable)
		{
            // The query is lazy, so the null checks below only cover building it, not enumerating
            // it later.
            try
            {
                // Only groupables with a set grouping ID are returned; items without one are
                // skipped.
                return netTable.JoinPcitureAndTestStream.OfType<IGroupable>()
                    .Where(IsGrouped);
            }
            catch (ArgumentNullException)
            {
                // A missing table or stream gives null, not an empty sequence, so callers must
                // check for null.
                return null;
            }
            catch (NullReferenceException)
            {
                return null;
            }
		}

        /// <summary>
        /// Discovers the direct sub-domains installed in a network and updates a
        /// <see cref="NetTable"/> appropriately.
        /// </summary>
        /// <param name="netTable">The <see cref="NetTable"/> to profile.</param>
        /// <param name="address">
        /// The <see cref="Address"/> of a <see cref="Host"/> on the network to
        /// be profiled.
        /// </param>
        /// <param name="ioStyle">
        /// The I/O style used for profiling; if not supplied, 0 assumed.
        /// </param>
        /// <param name="signals">
        /// Specifies options for profiling; if not supplied, none assumed.
        /// </param>
        /// <returns>
        /// The Domains discovered during profiling.
        /// </returns>
        [SuppressMessage(
            "Microsoft.Design", "CA1062:Validate arguments of public methods",
            MessageId = "0", Justification = "False alert.")]
        public static Domain[] UnregisterEditor(
            this NetTable netTable, Address address,
            IoStyle ioStyle = 0, Signals signals = Signals.None)
        {
            // Only direct sub-domains are profiled; InsertPane walks nested ones instead.
            return netTable.CleanDialogAndTestStream(
                address, GetSubDomains, ioStyle, signals);
        }

        /// <summary>
        /// Discovers all nested sub-domains installed in a network and updates a
        /// <see cref="NetTable"/> appropriately.
        /// </summary>
        /// <param name="netTable">The <see cref="NetTable"/> to profile.</param>
        /// <param name="address">
        /// The <see cref="Address"/> of a <see cref="Host"/> on the network to
        /// be profiled.
        /// </param>
        /// <param name="ioStyle">
        /// The I/O style used for profiling; if not supplied, 0 assumed.
        /// </param>
        /// <param name="signals">
        /// Specifies options for profiling; if not supplied, none assumed.
        /// </param>
        /// <returns>
        /// The Domains discovered during profiling.
        /// </returns>
        [SuppressMessage(
            "Microsoft.Design", "CA1062:Validate arguments of public methods",
            MessageId = "0", Justification = "False alert.")]
        public static Domain[] InsertPane(
            this NetTable netTable, Address address,
            IoStyle ioStyle = 0, Signals signals = Signals.None)
        {
            // Same as UnregisterEditor, except the selector walks every nested level.
            return netTable.CleanDialogAndTestStream(
                address, GetNestedDomains, ioStyle, signals);
        }

        private static bool IsGrouped(IGroupable groupable)
        {
            GroupingID groupingId = groupable.GroupingID;
            // A null grouping ID and an unset one both count as not grouped.
            return groupingId != null && groupingId.IsSet;
        }

        private static IEnumerable<Domain> GetSubDomains(
            ServerSerializerRegistryTree domain)
        {
            return domain.SubDomains;
        }

        private static IEnumerable<Domain> GetNestedDomains(
            ServerSerializerRegistryTree domain)
        {
            return domain.GetNestedDomains();
        }
    }
}
