/*
 * Keeps a one-to-one table of address redirections over a domain collection, accepting a link only
 * when both addresses resolve to registered domains. A forward map and a reverse map change
 * together, so either end of a link can be looked up, and an address takes part in at most one
 * link, as source or as target. Linked and Unlinked are raised after the maps change, so listeners
 * can reconfigure the domains involved. Copies either share the domain collection or carry the
 * redirections over to a different one.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.Severity;

namespace SolraLor
{
    internal sealed class ToolbarSiteServerLayout
    {
        internal static readonly SeverityTraceSource Log = Domain.syncObjectList;

        #region Fields

        /// <summary>
        /// Forward map from source to target; reverseRedirects holds the same pairs inverted, and
        /// Link and UnlinkInternal update both so neither map holds a pair the other lacks.
        /// </summary>
        private readonly Dictionary<Address,Address> redirects;
        private readonly Dictionary<Address, Address> reverseRedirects;

        private readonly DeploymentEventArgsServerLayout _domainCollection;

        #endregion

        #region Constructors

        public ToolbarSiteServerLayout(DeploymentEventArgsServerLayout domains)
        {
            _domainCollection = domains;

            redirects = new Dictionary<Address, Address>();
            reverseRedirects = new Dictionary<Address, Address>();
        }

        /// <summary>
        /// The domain collection is shared but both maps are copied, so later links on either
        /// instance do not affect the other.
        /// </summary>
        public ToolbarSiteServerLayout(ToolbarSiteServerLayout domains)
        {
            _domainCollection = domains._domainCollection;

            redirects = new Dictionary<Address, Address>(domains.redirects);
            reverseRedirects = new Dictionary<Address, Address>(domains.reverseRedirects);
        }

        /// <summary>
        /// Takes the redirections of another instance but resolves them against a different
        /// collection; the copied pairs are not checked against it and raise no Linked event.
        /// </summary>
        public ToolbarSiteServerLayout(DeploymentEventArgsServerLayout domains, ToolbarSiteServerLayout redirections)
        {
            _domainCollection = domains;
            redirects = new Dictionary<Address, Address>(redirections.redirects);
            reverseRedirects = new Dictionary<Address, Address>(redirections.reverseRedirects);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Returns a fresh copy on each access, so callers cannot change the table through it.
        /// </summary>
        public Dictionary<Address, Address> LinkedDictionary
        {
            get { return new Dictionary<Address, Address>(redirects); }
        }

        #endregion

        #region Methods

        public bool Link(Address fromAddress, Address toAddress)
        {
            Log.TraceEvent(TraceEventType.Verbose, 0, "Attempting to map \"{0}\" to \"{1}\"", fromAddress, toAddress);

            var from = _domainCollection.Get(fromAddress);
            if (from == null)
            {
                Log.TraceEvent(TraceEventType.Error, 0, "Can not map \"{0}\" to \"{1}\" because \"{2}\" is not registered", fromAddress, toAddress, fromAddress);
                return false;
            }

            var to = _domainCollection.Get(toAddress);
            if (to == null)
            {
                Log.TraceEvent(TraceEventType.Error, 0, "Can not map \"{0}\" to \"{1}\" because \"{2}\" is not registered", fromAddress, toAddress, toAddress);
                return false;
            }

            // An address may be in only one link. Example: with A linked to B, Link(B, C) fails
            // because B is a target, and Link(C, A) fails because A is a source.
            if (redirects.ContainsKey(fromAddress) || reverseRedirects.ContainsKey(fromAddress))
            {
                Log.TraceEvent(TraceEventType.Error, 0, "Can not map \"{0}\" to \"{1}\" because \"{2}\" is already mapped", fromAddress, toAddress, fromAddress);
                return false;
            }

            if (redirects.ContainsKey(toAddress) || reverseRedirects.ContainsKey(toAddress))
            {
                Log.TraceEvent(TraceEventType.Error, 0, "Can not map \"{0}\" to \"{1}\" because \"{2}\" is already mapped", from, to, to);
                return false;
            }

            Log.TraceEvent(TraceEventType.Verbose, 0, "Accepting map of \"{0}\" to \"{1}\"", from, to);
            // Both maps are written only after every check passes, so a failed call leaves the
            // table unchanged.
            redirects[fromAddress] = toAddress;
            reverseRedirects[toAddress] = fromAddress;

            OnLinked(new MappingEventArgs(from,to));
            return true;
        }


        /// <summary>
        /// Tries each pair in the dictionary's enumeration order and returns the sources whose Link
        /// failed; an empty list means every pair was accepted. The parameter hides the field, but
        /// Link still works on the field. Earlier successes affect later pairs: given A to B then B
        /// to C, the second is refused and the result is [B]. ToList forces the lazy Where to run;
        /// without it no link would be made.
        /// </summary>
        public List<Address> LinkAll(Dictionary<Address, Address> redirects)
        {
            return redirects.Select(pair => new {mappedAddress = pair.Key, reverseMappedAddress = pair.Value})
                .Where(x => !Link(x.mappedAddress, x.reverseMappedAddress))
                .Select(x => x.mappedAddress)
                .ToList();
        }



        /// <summary>
        /// An address with no redirection resolves to its own domain; the result is whatever the
        /// collection returns, which may be null.
        /// </summary>
        public Domain GetRedirectedAddress(Address address)
        {
            if (!redirects.ContainsKey(address))
            {
                return _domainCollection.Get(address);
            }

            return _domainCollection.Get(redirects[address]);
        }

        /// <summary>
        /// A target resolves to its source's domain; any other address resolves to its own.
        /// </summary>
        public Domain GetOriginalAddress(Address address)
        {
            if (!reverseRedirects.ContainsKey(address))
            {
                return _domainCollection.Get(address);
            }

            return _domainCollection.Get(reverseRedirects[address]);
        }

        public bool Unlink(Address address)
        {
            var removedRedirect = false;

            // Keys are copied with ToArray because UnlinkInternal removes from the map being
            // enumerated.
            var removableFroms = redirects.Keys.Where(address.EqualsOrNests).ToArray();
            foreach (var f in removableFroms)
            {
                var to = redirects[f];

                UnlinkInternal(f, to);
                removedRedirect = true;
            }

            // Links removed by the first loop have already lost their reverse entries, so a link
            // is unlinked at most once even when both of its ends match.
            var removableTos = reverseRedirects.Keys.Where(address.EqualsOrNests).ToArray();
            foreach (var t in removableTos)
            {
                var f = reverseRedirects[t];

                UnlinkInternal(f, t);
                removedRedirect = true;
            }

            return removedRedirect;
        }

        private void UnlinkInternal(Address fromAddress, Address toAddress)
        {
            Log.TraceEvent(TraceEventType.Information, 0, "Unmapping \"{0}\" from \"{1}\"", fromAddress, toAddress);

            // Entries are removed before the domains are looked up, so the link is gone even when
            // no event is raised.
            redirects.Remove(fromAddress);
            reverseRedirects.Remove(toAddress);

            var from = _domainCollection.Get(fromAddress);
            var to = _domainCollection.Get(toAddress);
            // If either domain is no longer in the collection, Unlinked is not raised and
            // listeners never clear that pair's parameters.
            if (@from == null || to == null)
            {
                return;
            }

            OnUnlinked(new MappingEventArgs(@from, to));
        }

        #endregion Methods

        #region RedirectionsEvents

        //domains events
        public event EventHandler<MappingEventArgs> Linked;

        private void OnLinked(MappingEventArgs e)
        {
            // Copying the delegate keeps the null check and the call on the same handler list even
            // if a subscriber detaches in between.
            EventHandler<MappingEventArgs> handler = Linked;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        public event EventHandler<MappingEventArgs> Unlinked;

        private void OnUnlinked(MappingEventArgs e)
        {
            EventHandler<MappingEventArgs> handler = Unlinked;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        #endregion

        #region Debugger
        [Conditional("DEBUG")]
        private void Dump()
        {
            foreach (var pair in redirects)
            {
            }
        }
        #endregion
    }
}
