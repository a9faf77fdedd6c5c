using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor.Tagging;
using PRIRORA.UtilsLib;

namespace PRIRORA.SolraLor.Domains.Reporting
{

/// <summary>
///     An <see cref="AddressScopedReporter"/> that monitors changes to the global tags of in-scope domains, raising
///     the <see cref="AnyGlobalTagsChanged"/> event when there is any change to the global tags of in-scope
///     domains.
/// </summary>
public sealed class GlobalTagChangesReporter : AddressScopedReporter
{

    /// <summary>
    /// The constructor subscribes to every domain already in scope, so events from those domains
    /// start reaching this reporter before the caller gets the instance.
    /// </summary>
    public GlobalTagChangesReporter(DomainsManager domainsManager, Address scopingAddress)
        : base(domainsManager, scopingAddress)
    {

        // No event is raised for the initial snapshot; only later changes are reported.
        subscribeToDomainsUnderScope();
    }



    /// <summary>Raised whenever the global tags of any in-scope domain change.</summary>
    public event EventHandler AnyGlobalTagsChanged;

    /// <summary>
    ///     Raises whatever event should be raised when there is a global tags change among the in-scope domains.
    /// </summary>
    private void raiseGlobalTagsChanged()
    {
        AnyGlobalTagsChanged?.Invoke(this, EventArgs.Empty);
    }


    /// <inheritdoc/>
    protected override void Dispose(bool disposing)
    {
        try
        {
            // On the finalizer path nothing is touched here, because other managed objects may
            // already have been finalized.
            if (!disposing)
            {

                return;
            }

            // Clearing the delegate first stops listeners from being called while the map is being
            // emptied.
            AnyGlobalTagsChanged = null;
            lock (globalTagsByDomain)
            {
                globalTagsByDomain.Clear();
            }

        } // try
        finally
        {
            // The base class always runs its own disposal, even if clearing the map throws.
            base.Dispose(disposing);
        }
    }

    /// <summary>The global tag references of the in-scope domains that have any.</summary>
    private readonly Dictionary<Domain,HashSet<GlobalTagReference>> globalTagsByDomain = new();



    /// <summary>
    ///     Get the <see cref="Tagging.GlobalTagReference"/>s of tags in <paramref name="tags"/> if there are any;
    ///     otherwise <see langword="null"/>.
    /// </summary>
    /// <param name="tags">
    ///     A collection of <see cref="ITag"/>s that may or may not contain any <see cref="GlobalTagReference"/>s.
    /// </param>
    private static HashSet<GlobalTagReference> getGlobalTagReferences(IEnumerable<ITag> tags)
    {
        if (tags == null)
        {
            return null;
        }


        // Null is returned instead of an empty set, so the map only holds domains that have at
        // least one global tag reference.
        var references = new HashSet<GlobalTagReference>(tags.OfType<GlobalTagReference>().Distinct());

        return references.Count == 0 ? null : references;
    }





    /// <summary>
    ///     Determines whether <paramref name="first"/> and <paramref name="second"/> contain exactly the same
    ///     elements, treating <see langword="null"/> as an empty collection.
    /// </summary>
    /// <param name="first">
    ///     The new set of global tags of an in-scope domain.
    /// </param>
    /// <param name="second">
    ///     The previous set of global tags of the same in-scope domain.
    /// </param>
    private static bool areEquivalent(
        ICollection<GlobalTagReference> first,
        ICollection<GlobalTagReference> second)
    {
        // Null and empty count as equal, so a domain going from no tags to an empty list raises no
        // event.
        if (second == null)
        {
            return first == null || first.Count == 0;
        }

        if (first == null)
        {

            return second.Count == 0;
        }

        // Checking the counts first, then containment, gives set equality because both sides are
        // sets without duplicates.
        return second.Count == first.Count && second.All(first.Contains);
    }





    /// <summary>
    ///     <para>
    ///         Subscribes to tag-change events on all domains currently known to be under the scope through
    ///         <see cref="AddressScopedReporter.AllDomainsUnderScope"/> and updates <see cref="globalTagsByDomain"/>
    ///         accordingly.
    ///     </para>
    ///     <para>This method is expected to be invoked exactly once, from within a constructor.</para>
    /// </summary>
    private void subscribeToDomainsUnderScope()
    {
        // This runs without taking the lock, which relies on being called only from the
        // constructor before anything else can reach the map.
        foreach (var domain in AllDomainsUnderScope)
        {
            domain.TagsChanged += domain_GlobalTagsChanged;


            if (getGlobalTagReferences(domain.Tags) is {} tags)
            {
                globalTagsByDomain[domain] = tags;
            }
        }
    }





    /// <inheritdoc/>
    /// <remarks>
    /// This method is called with no locks held.
    /// </remarks>
    protected override void HandleDomainAddedUnderScope(Domain inScopeDomain)
    {
        // The handler is attached before the tags are read, so a change that arrives in between is
        // still caught.
        inScopeDomain.TagsChanged += domain_GlobalTagsChanged;


        lock (globalTagsByDomain)
        {
            // A domain with no global tags adds nothing to the map and raises no event.
            if (getGlobalTagReferences(inScopeDomain.Tags) is not {} tags)
            {
                return;
            }

            globalTagsByDomain[inScopeDomain] = tags;

        } // lock (globalTagsByDomain)


        // The event is raised outside the lock, so handlers can call back into this reporter
        // without deadlocking.
        raiseGlobalTagsChanged();
    }





    /// <inheritdoc/>
    /// <remarks>
    /// This method is called with no locks held.
    /// </remarks>
    protected override void HandleDomainRemovedFromScope(Domain outOfScopeDomain)
    {
        outOfScopeDomain.TagsChanged -= domain_GlobalTagsChanged;


        lock (globalTagsByDomain)
        {
            // A domain that had no global tags leaves the reported state unchanged, so removing it
            // raises nothing.
            if (globalTagsByDomain.TryGetValueOrDefault(outOfScopeDomain) == null)
            {
                return;
            }

            globalTagsByDomain.Remove(outOfScopeDomain);

        } // lock (globalTagsByDomain)


        raiseGlobalTagsChanged();
    }





    /// <summary>
    ///     Event handler method for <see cref="Domain.TagsChanged"/>, local tags or global tags.
    /// </summary>
    /// <param name="sender">The domain in question.</param>
    /// <param name="e">The event data holding the new tags of the domain.</param>
    private void domain_GlobalTagsChanged(object sender, TagsEventArgs<Address> e)
    {
        // The handler fires for local tag changes too; the event is raised only when the global
        // references actually differ.
        if (updateGlobalTagReferences((Domain)sender, e.Tags))
        {
            raiseGlobalTagsChanged();
        }
    }

    /// <summary>
    ///     Updates <see cref="globalTagsByDomain"/> with the new set of <see cref="Tagging.GlobalTagReference"/>s, if
    ///     needed, given the specified domain and tag set.
    /// </summary>
    /// <param name="domain">
    ///     The domain for which we with to update <see cref="globalTagsByDomain"/>.
    /// </param>
    /// <param name="tags">The new set of tags.</param>
    /// <returns>
    ///     <see langword="true"/> if the global tags of the domain changed; otherwise <see langword="false"/>.
    /// </returns>
    private bool updateGlobalTagReferences(Domain domain, IEnumerable<ITag> tags)
    {
        lock (globalTagsByDomain)
        {
            // The new set is computed and compared under the same lock, so two handlers running at
            // once cannot both record and report one change.
            var newReferences = getGlobalTagReferences(tags);
            var previousReferences =
                globalTagsByDomain.TryGetValueOrDefault(domain); // The previous set of global tag references for the domain.

            if (areEquivalent(newReferences, previousReferences))
            {

                return false;
            }

            if (newReferences != null)
            {
                globalTagsByDomain[domain] = newReferences;
            }
            else
            {
                globalTagsByDomain.Remove(domain);
            }

        } // lock (globalTagsByDomain)


        return true;
    }

}

}
