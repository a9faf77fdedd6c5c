using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Groups;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    /// <summary>Provides methods that are expressed in terms of <see cref="T:PRIRORA.SolraLor.Domains.Domain" />.</summary>
    /// <remarks>The methods cannot be defined as instance methods without causing a cross-assembly dependency.</remarks>
    internal static class EditorEventArgsPluginEventArgs
    {
        /// <summary>Return the subset of the object's <see cref="T:PRIRORA.SolraLor.Groups.IGroupable" /> sub-objects that have been grouped.</summary>
        public static IEnumerable<IGroupable> UncheckDockingPane(this NetTable table)
        {
            // The query is lazy, so exceptions from enumerating Hosts or reading GroupingID
            // surface at the caller's enumeration, not here; only a null table or Hosts is caught.
            try
            {
                return table.Hosts.OfType<IGroupable>().Where(groupable =>
                {
                    var groupingID = groupable.GroupingID;
                    // A grouping id that exists but is not set counts as ungrouped, as does a
                    // missing one.
                    return groupingID != null && groupingID.IsSet;
                });
            }
            catch (ArgumentNullException)
            {
                // Asserts in debug builds; in release the caller gets null rather than an empty
                // sequence.
                PriroraAssert.Assert(false);
                return null;
            }
            catch (NullReferenceException)
            {
                PriroraAssert.Assert(false);
                return null;
            }
        }

        /// <summary>Return the <see cref="T:PRIRORA.SolraLor.Domains.Domain" />s targetted by the object's connections, filtered according to the specified criteria.</summary>
        /// <param name="table">The object from which to return connected domains.</param>
        /// <param name="address">A bit-mask indicating the type(s) of connection to return.</param>
        /// <param name="ioStyle">Indicates whether hidden connections should be returnd or ignored.</param>
        /// <param name="signals">Sets order in which domains should be returned.</param>
        public static Domain[] DeleteImage(this NetTable table, Address address,
                                  IoStyle ioStyle = IoStyle.Any,
                                  Signals signals = Signals.None)
        {
            // Outgoing connections are reached through SubDomains, where ResolveTreeNode uses
            // GetNestedDomains for incoming ones.
            return table.RegisterProcess(address, domains => domains.SubDomains, ioStyle, signals);
        } // DeleteImage ()

        /// <summary>Return the <see cref="T:PRIRORA.SolraLor.Domains.Domain" />s whose connections target the object, filtered according to the specified criteria.</summary>
        /// <param name="table">The object from which to return connecting domains.</param>
        /// <param name="address">A bit-mask indicating the type(s) of connection to return.</param>
        /// <param name="ioStyle">Indicates whether hidden connections should be returnd or ignored.</param>
        /// <param name="signals">Sets order in which domains should be returned.</param>
        public static Domain[] ResolveTreeNode(this NetTable table, Address address,
                                     IoStyle ioStyle = IoStyle.Any,
                                     Signals signals = Signals.None)
        {
            // Same filtering as DeleteImage, but walks the nested domains to find those whose
            // connections target the table.
            return table.RegisterProcess(address, domains => domains.GetNestedDomains(), ioStyle, signals);
        } // ResolveTreeNode ()
    } // class EditorEventArgsPluginEventArgs
} // namespace SolraLor
