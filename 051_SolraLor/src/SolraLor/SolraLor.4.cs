/*
 * Defines twelve immutable generic pair types with value equality, a service that resolves and
 * then resets domain aliasing across a network table, abstract base classes whose implemented
 * interface members return fixed values or throw, and extension methods on NetTable. Each pair
 * type holds two readonly values set once in its constructor and read through named getters, and
 * its Equals, GetHashCode and ToString all work on both values, so pairs can serve as set or
 * dictionary keys. TemplateService resolves the alias target of every domain, records each target
 * in a set, and only then clears the aliasing of aliased domains missing from that set, so those
 * two passes must run in that order. The NetTable extensions either filter hosts down to groupable
 * ones with a set grouping id or hand a sub-domain selector to SearchBuilder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Groups;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    /// <summary>
    /// Immutable pair exposing its first value as domain and its second as index; both fields are
    /// readonly, so the pair's own state cannot change after construction and its hash stays fixed
    /// as long as the contained values' hashes do.
    /// </summary>
    internal sealed class WindowManager<T0, T1>
    {
        /// <summary>
        /// Hidden from the debugger's variable view so that only the named getters appear when
        /// inspecting an instance.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T0 nameAvailable;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T1 versionList;

        [DebuggerHidden]
        public WindowManager(T0 nameAvailable, T1 versionList)
        {
            this.nameAvailable = nameAvailable;
            this.versionList = versionList;
        }

        public T0 domain { get { return nameAvailable; } }

        public T1 index { get { return versionList; } }

        [DebuggerHidden]
        public override Boolean Equals(Object value)
        {
            // The as cast yields null for a null argument and for any other type, including this
            // class with different type arguments, so all of those compare unequal; otherwise both
            // values are compared with the default comparers, which accept null values.
            WindowManager<T0, T1> valueAsT = value as WindowManager<T0, T1>;
            return valueAsT != null && EqualityComparer<T0>.Default.Equals(nameAvailable, valueAsT.nameAvailable) && EqualityComparer<T1>.Default.Equals(versionList, valueAsT.versionList);
        }

        [DebuggerHidden]
        public override Int32 GetHashCode()
        {
            // Starts from a class-specific constant, multiplies by a fixed factor and adds the
            // first value's hash, then repeats for the second; unchecked lets the products wrap
            // instead of throwing in a checked build, and swapping the two values generally
            // changes the result.
            return unchecked((260662638 * -1521134295 + EqualityComparer<T0>.Default.GetHashCode(nameAvailable)) * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(versionList));
        }

        [DebuggerHidden]
        public override String ToString()
        {
            // A null format provider means the current culture formats the values, and the doubled
            // braces print literal braces, so domain "A" with index 3 gives "{ domain = A, index =
            // 3 }".
            return String.Format(null, "{{ domain = {0}, index = {1} }}", nameAvailable, versionList);
        }

    }

    /// <summary>
    /// Same immutable pair shape, with the first value read as domain and the second as
    /// signalCarrier; equality and hashing follow the same rules as the other pairs here.
    /// </summary>
    internal sealed class BitmapSet<T0, T1>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T0 nameAvailable;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T1 versionList;

        [DebuggerHidden]
        public BitmapSet(T0 nameAvailable, T1 versionList)
        {
            this.nameAvailable = nameAvailable;
            this.versionList = versionList;
        }

        public T0 domain { get { return nameAvailable; } }

        public T1 signalCarrier { get { return versionList; } }

        [DebuggerHidden]
        public override Boolean Equals(Object value)
        {
            BitmapSet<T0, T1> valueAsT = value as BitmapSet<T0, T1>;
            return valueAsT != null && EqualityComparer<T0>.Default.Equals(nameAvailable, valueAsT.nameAvailable) && EqualityComparer<T1>.Default.Equals(versionList, valueAsT.versionList);
        }

        [DebuggerHidden]
        public override Int32 GetHashCode()
        {
            return unchecked((-306684258 * -1521134295 + EqualityComparer<T0>.Default.GetHashCode(nameAvailable)) * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(versionList));
        }

        [DebuggerHidden]
        public override String ToString()
        {
            return String.Format(null, "{{ domain = {0}, signalCarrier = {1} }}", nameAvailable, versionList);
        }

    }

    /// <summary>
    /// Immutable pair of groupableDomain and data, compared and hashed on both values together.
    /// </summary>
    internal sealed class SymbolList<T0, T1>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T0 nameAvailable;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T1 versionList;

        [DebuggerHidden]
        public SymbolList(T0 nameAvailable, T1 versionList)
        {
            this.nameAvailable = nameAvailable;
            this.versionList = versionList;
        }

        public T0 groupableDomain { get { return nameAvailable; } }

        public T1 data { get { return versionList; } }

        [DebuggerHidden]
        public override Boolean Equals(Object value)
        {
            SymbolList<T0, T1> valueAsT = value as SymbolList<T0, T1>;
            return valueAsT != null && EqualityComparer<T0>.Default.Equals(nameAvailable, valueAsT.nameAvailable) && EqualityComparer<T1>.Default.Equals(versionList, valueAsT.versionList);
        }

        [DebuggerHidden]
        public override Int32 GetHashCode()
        {
            return unchecked((-335231645 * -1521134295 + EqualityComparer<T0>.Default.GetHashCode(nameAvailable)) * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(versionList));
        }

        [DebuggerHidden]
        public override String ToString()
        {
            return String.Format(null, "{{ groupableDomain = {0}, data = {1} }}", nameAvailable, versionList);
        }

    }

    /// <summary>
    /// Immutable pair whose first value is read as Id and second as Domain, the only pair here
    /// using capitalised getter names.
    /// </summary>
    internal sealed class AddinQueue<T0, T1>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T0 nameAvailable;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T1 versionList;

        [DebuggerHidden]
        public AddinQueue(T0 nameAvailable, T1 versionList)
        {
            this.nameAvailable = nameAvailable;
            this.versionList = versionList;
        }

        public T0 Id { get { return nameAvailable; } }

        public T1 Domain { get { return versionList; } }

        [DebuggerHidden]
        public override Boolean Equals(Object value)
        {
            AddinQueue<T0, T1> valueAsT = value as AddinQueue<T0, T1>;
            return valueAsT != null && EqualityComparer<T0>.Default.Equals(nameAvailable, valueAsT.nameAvailable) && EqualityComparer<T1>.Default.Equals(versionList, valueAsT.versionList);
        }

        [DebuggerHidden]
        public override Int32 GetHashCode()
        {
            return unchecked((1734999787 * -1521134295 + EqualityComparer<T0>.Default.GetHashCode(nameAvailable)) * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(versionList));
        }

        [DebuggerHidden]
        public override String ToString()
        {
            return String.Format(null, "{{ Id = {0}, Domain = {1} }}", nameAvailable, versionList);
        }

    }

    /// <summary>
    /// Immutable pair of groupingId and domain; two instances are equal only when both values match
    /// under the default comparers.
    /// </summary>
    internal sealed class TemplateStack<T0, T1>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T0 nameAvailable;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T1 versionList;

        [DebuggerHidden]
        public TemplateStack(T0 nameAvailable, T1 versionList)
        {
            this.nameAvailable = nameAvailable;
            this.versionList = versionList;
        }

        public T0 groupingId { get { return nameAvailable; } }

        public T1 domain { get { return versionList; } }

        [DebuggerHidden]
        public override Boolean Equals(Object value)
        {
            TemplateStack<T0, T1> valueAsT = value as TemplateStack<T0, T1>;
            return valueAsT != null && EqualityComparer<T0>.Default.Equals(nameAvailable, valueAsT.nameAvailable) && EqualityComparer<T1>.Default.Equals(versionList, valueAsT.versionList);
        }

        [DebuggerHidden]
        public override Int32 GetHashCode()
        {
            return unchecked((-479543836 * -1521134295 + EqualityComparer<T0>.Default.GetHashCode(nameAvailable)) * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(versionList));
        }

        [DebuggerHidden]
        public override String ToString()
        {
            return String.Format(null, "{{ groupingId = {0}, domain = {1} }}", nameAvailable, versionList);
        }

    }

    /// <summary>
    /// Immutable pair of groupingId and groupable, with the same two-step hash combination as the
    /// other pairs.
    /// </summary>
    internal sealed class EmulatorFactory<T0, T1>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T0 nameAvailable;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T1 versionList;

        [DebuggerHidden]
        public EmulatorFactory(T0 nameAvailable, T1 versionList)
        {
            this.nameAvailable = nameAvailable;
            this.versionList = versionList;
        }

        public T0 groupingId { get { return nameAvailable; } }

        public T1 groupable { get { return versionList; } }

        [DebuggerHidden]
        public override Boolean Equals(Object value)
        {
            EmulatorFactory<T0, T1> valueAsT = value as EmulatorFactory<T0, T1>;
            return valueAsT != null && EqualityComparer<T0>.Default.Equals(nameAvailable, valueAsT.nameAvailable) && EqualityComparer<T1>.Default.Equals(versionList, valueAsT.versionList);
        }

        [DebuggerHidden]
        public override Int32 GetHashCode()
        {
            return unchecked((-1944608649 * -1521134295 + EqualityComparer<T0>.Default.GetHashCode(nameAvailable)) * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(versionList));
        }

        [DebuggerHidden]
        public override String ToString()
        {
            return String.Format(null, "{{ groupingId = {0}, groupable = {1} }}", nameAvailable, versionList);
        }

    }

    /// <summary>
    /// Immutable pair of component and formatLabel.
    /// </summary>
    internal sealed class SymbolToken<T0, T1>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T0 nameAvailable;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T1 versionList;

        [DebuggerHidden]
        public SymbolToken(T0 nameAvailable, T1 versionList)
        {
            this.nameAvailable = nameAvailable;
            this.versionList = versionList;
        }

        public T0 component { get { return nameAvailable; } }

        public T1 formatLabel { get { return versionList; } }

        [DebuggerHidden]
        public override Boolean Equals(Object value)
        {
            SymbolToken<T0, T1> valueAsT = value as SymbolToken<T0, T1>;
            return valueAsT != null && EqualityComparer<T0>.Default.Equals(nameAvailable, valueAsT.nameAvailable) && EqualityComparer<T1>.Default.Equals(versionList, valueAsT.versionList);
        }

        [DebuggerHidden]
        public override Int32 GetHashCode()
        {
            return unchecked((-1311562358 * -1521134295 + EqualityComparer<T0>.Default.GetHashCode(nameAvailable)) * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(versionList));
        }

        [DebuggerHidden]
        public override String ToString()
        {
            return String.Format(null, "{{ component = {0}, formatLabel = {1} }}", nameAvailable, versionList);
        }

    }

    /// <summary>
    /// Immutable pair of pair and mappedAddress; the getter named pair returns the first stored
    /// value.
    /// </summary>
    internal sealed class PartitionDictionary<T0, T1>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T0 nameAvailable;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T1 versionList;

        [DebuggerHidden]
        public PartitionDictionary(T0 nameAvailable, T1 versionList)
        {
            this.nameAvailable = nameAvailable;
            this.versionList = versionList;
        }

        public T0 pair { get { return nameAvailable; } }

        public T1 mappedAddress { get { return versionList; } }

        [DebuggerHidden]
        public override Boolean Equals(Object value)
        {
            PartitionDictionary<T0, T1> valueAsT = value as PartitionDictionary<T0, T1>;
            return valueAsT != null && EqualityComparer<T0>.Default.Equals(nameAvailable, valueAsT.nameAvailable) && EqualityComparer<T1>.Default.Equals(versionList, valueAsT.versionList);
        }

        [DebuggerHidden]
        public override Int32 GetHashCode()
        {
            return unchecked((-1041083611 * -1521134295 + EqualityComparer<T0>.Default.GetHashCode(nameAvailable)) * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(versionList));
        }

        [DebuggerHidden]
        public override String ToString()
        {
            return String.Format(null, "{{ pair = {0}, mappedAddress = {1} }}", nameAvailable, versionList);
        }

    }

    /// <summary>
    /// Immutable pair whose first value is returned by a method rather than a property, while the
    /// second is read through reverseMappedAddress.
    /// </summary>
    internal sealed class EditorStream<T0, T1>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T0 nameAvailable;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T1 versionList;

        [DebuggerHidden]
        public EditorStream(T0 nameAvailable, T1 versionList)
        {
            this.nameAvailable = nameAvailable;
            this.versionList = versionList;
        }

        /// <summary>
        /// Returns the first stored value unchanged; it is the only accessor in these pair types
        /// written as a method.
        /// </summary>
        public T0 GetTransparentIdentifier()
        {
            return nameAvailable;
        }

        public T1 reverseMappedAddress { get { return versionList; } }

        [DebuggerHidden]
        public override Boolean Equals(Object value)
        {
            EditorStream<T0, T1> valueAsT = value as EditorStream<T0, T1>;
            return valueAsT != null && EqualityComparer<T0>.Default.Equals(nameAvailable, valueAsT.nameAvailable) && EqualityComparer<T1>.Default.Equals(versionList, valueAsT.versionList);
        }

        [DebuggerHidden]
        public override Int32 GetHashCode()
        {
            return unchecked((-1605070860 * -1521134295 + EqualityComparer<T0>.Default.GetHashCode(nameAvailable)) * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(versionList));
        }

        [DebuggerHidden]
        public override String ToString()
        {
            // The label printed for the first value is the literal text in this format string, not
            // the name of the method that returns it.
            return String.Format(null, "{{ <>h__TransparentIdentifier0 = {0}, reverseMappedAddress = {1} }}", nameAvailable, versionList);
        }

    }

    /// <summary>
    /// Immutable pair of orderedComponentSet and io.
    /// </summary>
    internal sealed class ReferenceConverter<T0, T1>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T0 nameAvailable;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T1 versionList;

        [DebuggerHidden]
        public ReferenceConverter(T0 nameAvailable, T1 versionList)
        {
            this.nameAvailable = nameAvailable;
            this.versionList = versionList;
        }

        public T0 orderedComponentSet { get { return nameAvailable; } }

        public T1 io { get { return versionList; } }

        [DebuggerHidden]
        public override Boolean Equals(Object value)
        {
            ReferenceConverter<T0, T1> valueAsT = value as ReferenceConverter<T0, T1>;
            return valueAsT != null && EqualityComparer<T0>.Default.Equals(nameAvailable, valueAsT.nameAvailable) && EqualityComparer<T1>.Default.Equals(versionList, valueAsT.versionList);
        }

        [DebuggerHidden]
        public override Int32 GetHashCode()
        {
            return unchecked((-268448422 * -1521134295 + EqualityComparer<T0>.Default.GetHashCode(nameAvailable)) * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(versionList));
        }

        [DebuggerHidden]
        public override String ToString()
        {
            return String.Format(null, "{{ orderedComponentSet = {0}, io = {1} }}", nameAvailable, versionList);
        }

    }

    /// <summary>
    /// Immutable pair of registeredHostId and snapshottedHost.
    /// </summary>
    internal sealed class DatabaseStack<T0, T1>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T0 nameAvailable;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T1 versionList;

        [DebuggerHidden]
        public DatabaseStack(T0 nameAvailable, T1 versionList)
        {
            this.nameAvailable = nameAvailable;
            this.versionList = versionList;
        }

        public T0 registeredHostId { get { return nameAvailable; } }

        public T1 snapshottedHost { get { return versionList; } }

        [DebuggerHidden]
        public override Boolean Equals(Object value)
        {
            DatabaseStack<T0, T1> valueAsT = value as DatabaseStack<T0, T1>;
            return valueAsT != null && EqualityComparer<T0>.Default.Equals(nameAvailable, valueAsT.nameAvailable) && EqualityComparer<T1>.Default.Equals(versionList, valueAsT.versionList);
        }

        [DebuggerHidden]
        public override Int32 GetHashCode()
        {
            return unchecked((-1483453944 * -1521134295 + EqualityComparer<T0>.Default.GetHashCode(nameAvailable)) * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(versionList));
        }

        [DebuggerHidden]
        public override String ToString()
        {
            return String.Format(null, "{{ registeredHostId = {0}, snapshottedHost = {1} }}", nameAvailable, versionList);
        }

    }

    /// <summary>
    /// Immutable pair of sequenceNumber and isValid, compared and hashed on both values together.
    /// </summary>
    internal sealed class ProjectLoader<T0, T1>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T0 nameAvailable;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T1 versionList;

        [DebuggerHidden]
        public ProjectLoader(T0 nameAvailable, T1 versionList)
        {
            this.nameAvailable = nameAvailable;
            this.versionList = versionList;
        }

        public T0 sequenceNumber { get { return nameAvailable; } }

        public T1 isValid { get { return versionList; } }

        [DebuggerHidden]
        public override Boolean Equals(Object value)
        {
            ProjectLoader<T0, T1> valueAsT = value as ProjectLoader<T0, T1>;
            return valueAsT != null && EqualityComparer<T0>.Default.Equals(nameAvailable, valueAsT.nameAvailable) && EqualityComparer<T1>.Default.Equals(versionList, valueAsT.versionList);
        }

        [DebuggerHidden]
        public override Int32 GetHashCode()
        {
            return unchecked((355390036 * -1521134295 + EqualityComparer<T0>.Default.GetHashCode(nameAvailable)) * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(versionList));
        }

        [DebuggerHidden]
        public override String ToString()
        {
            return String.Format(null, "{{ sequenceNumber = {0}, isValid = {1} }}", nameAvailable, versionList);
        }

    }

    /// <summary>
    /// Resolves aliasing for every domain in a table in two passes and owns the set that links the
    /// passes; after Dispose its references are null, so UnregisterAddin would then dereference a
    /// null table.
    /// </summary>
    internal sealed class TemplateService : DisposableObject
    {
        /// <summary>
        /// Table whose AllDomains both passes enumerate; set in the constructor and nulled in
        /// Dispose.
        /// </summary>
        private NetTable filterLength;
        /// <summary>
        /// Alias targets recorded by FreeProject and read by NavigateProject; it is only cleared in
        /// Dispose, so targets from an earlier UnregisterAddin call still exempt those domains from
        /// reset in later calls.
        /// </summary>
        private HashSet<Domain> currentGenerator = new HashSet<Domain>();
        /// <summary>
        /// Resolves an alias address into a target domain for FreeProject.
        /// </summary>
        private CommandToken rootUrl;

        public TemplateService(NetTable nameAvailable, CommandToken versionList)
        {
            filterLength = nameAvailable;
            rootUrl = versionList;
        }

        /// <summary>
        /// Rewrites the domain's aliasing so it keeps its own address and both alias slots hold
        /// NoAlias.
        /// </summary>
        private static void ReduceMemory(Domain nameAvailable)
        {
            nameAvailable.UpdateAliasingConfiguration(new AliasingConfiguration(nameAvailable.Address, Domain.NoAlias, Domain.NoAlias));
        }

        /// <summary>
        /// Every domain must go through FreeProject before SortPage runs, because SortPage spares
        /// only the targets that FreeProject has added to the set.
        /// </summary>
        public void UnregisterAddin()
        {
            foreach (Domain i in filterLength.AllDomains)
            {
                FreeProject(i);
            }
            SortPage();
        }

        /// <summary>
        /// A domain whose Aliasing is NoAlias is left untouched; otherwise its alias is resolved
        /// and either cleared, mirrored onto the target, or saved to the target, and the target is
        /// then recorded.
        /// </summary>
        private void FreeProject(Domain nameAvailable)
        {
            Address addr = nameAvailable.Aliasing;
            if (addr == Domain.NoAlias)
            {
                return;
            }
            Boolean isLookup;
            // CloneFile returns the target for the alias address and reports through isLookup
            // which of the two update paths applies.
            Domain target = rootUrl.CloneFile(addr, out isLookup);
            // With no target the domain's own aliasing is reset and nothing is recorded, so this
            // case leaves no mark in the set.
            if (target == null)
            {
                ReduceMemory(nameAvailable);
                return;
            }
            // When isLookup is true the target gets a configuration with its own address and this
            // domain's address in the next slot; otherwise this domain saves its resource into the
            // target with the flag true.
            if (isLookup)
            {
                target.UpdateAliasingConfiguration(new AliasingConfiguration(target.Address, nameAvailable.Address, Domain.NoAlias));
            }
            else
            {
                nameAvailable.SaveResource(target, true);
            }
            // Recorded on both branches, so SortPage later skips this target whichever update it
            // received.
            currentGenerator.Add(target);
        }

        /// <summary>
        /// Clears the aliasing of every domain whose AliasedBy is set, except the targets recorded
        /// during the first pass.
        /// </summary>
        private void SortPage()
        {
            // The filters are lazy and evaluated per domain during the loop: the AliasedBy check
            // runs first and the set lookup only for domains that pass it.
            foreach (Domain i in filterLength.AllDomains.Where((Domain j) => j.AliasedBy != Domain.NoAlias).Where(NavigateProject))
            {
                i.UpdateAliasingConfiguration(new AliasingConfiguration(i.Address, Domain.NoAlias, Domain.NoAlias));
            }
        }

        /// <summary>
        /// The finally block makes the base disposal run even if clearing or nulling throws.
        /// </summary>
        protected override void Dispose(Boolean canDisposeManagedResources)
        {
            try
            {
                if (canDisposeManagedResources)
                {
                    currentGenerator.Clear();
                    rootUrl = null;
                    filterLength = null;
                }
            }
            finally
            {
                base.Dispose(canDisposeManagedResources);
            }
        }

        /// <summary>
        /// Returns true for domains not recorded as alias targets, which makes them eligible for
        /// reset in SortPage.
        /// </summary>
        private Boolean NavigateProject(Domain nameAvailable)
        {
            return !currentGenerator.Contains(nameAvailable);
        }

    }

    /// <summary>
    /// Base class whose GenerateNext is implemented explicitly, so it is reachable only through an
    /// IGeneratesIntUids reference and always throws NotSupportedException.
    /// </summary>
    internal abstract class FileTree : IGeneratesIntUids
    {
        protected FileTree()
        {

        }

        Int32 IGeneratesIntUids.GenerateNext(HashSet<Int32> nameAvailable)
        {
            throw new NotSupportedException();
        }

    }

    /// <summary>
    /// Base class that satisfies INameable with a fixed empty name, leaving the NameChanged event
    /// to subclasses.
    /// </summary>
    internal abstract class ActionEventArgs : INameable
    {
        protected ActionEventArgs()
        {

        }

        public abstract event EventHandler<NameChangedEventArgs> NameChanged;

        /// <summary>
        /// Always reads as an empty string, and the setter discards any value assigned.
        /// </summary>
        public String Name { get { return String.Empty; } set { } }
    }

    /// <summary>
    /// Base class whose explicit GetLabellerForFormat always throws NotSupportedException, whatever
    /// format id it is given.
    /// </summary>
    internal abstract class NodeDesigner : IProvidesFormatLabellers
    {
        protected NodeDesigner()
        {

        }

        ILabelsFormat IProvidesFormatLabellers.GetLabellerForFormat(FormatId nameAvailable)
        {
            throw new NotSupportedException();
        }

    }

    /// <summary>
    /// Generic base class constrained to reference types; subclasses supply the snapshot and
    /// change-tracking members, but snapshots cannot be loaded through it.
    /// </summary>
    internal abstract class BuilderAttribute<nameAvailable> : ISnapshotable<nameAvailable>, IHasMutableData where nameAvailable : class
    {
        protected BuilderAttribute()
        {

        }

        public abstract nameAvailable CurrentSnapshot { get; }

        public abstract Boolean DataChanged { get; }

        /// <summary>
        /// Ignores the snapshot passed in and always returns false without changing any state.
        /// </summary>
        public Boolean LoadSnapshot(nameAvailable snapshot)
        {
            return false;
        }

        public abstract void ClearSnapshotableData();

        public abstract void ResetDataChanged();
    }

    /// <summary>
    /// Base class that implements ILabelsFormat with empty values only.
    /// </summary>
    internal abstract class DeviceSite : ILabelsFormat
    {
        protected DeviceSite()
        {

        }

        /// <summary>
        /// Always an empty string, never null.
        /// </summary>
        public String FormatLabel { get { return String.Empty; } }

        /// <summary>
        /// Returns a new zero-length array on each call, so callers may keep or change it without
        /// affecting later reads.
        /// </summary>
        public String[] ComponentLabels { get { return new String[] { }; } }

        public String[] ComponentFullLabels { get { return new String[] { }; } }
    }

    /// <summary>
    /// Extension methods on NetTable for selecting groupable hosts and searching sub-domains from
    /// an address.
    /// </summary>
    internal static class FunctionDictionary
    {
        public static IEnumerable<IGroupable> IncreaseAction(this NetTable nameAvailable)
        {
            try
            {
                // Hosts are filtered lazily by OfType and Where, so the grouping-id check runs
                // when the result is enumerated, outside this try block; only a failure while
                // building the query reaches the catch clauses.
                return nameAvailable.Hosts.OfType<IGroupable>().Where(j => (j.GroupingID != null) && j.GroupingID.IsSet);
            }
            catch (ArgumentNullException)
            {
                // Asserts false and returns null, so callers get null instead of an exception when
                // the table or its Hosts cannot be queried.
                PriroraAssert.Assert(false);
                return null;
            }
            catch (NullReferenceException)
            {
                PriroraAssert.Assert(false);
                return null;
            }
        }

        /// <summary>
        /// Passes the address, options and signals to SearchBuilder together with a selector that
        /// reads each domain's SubDomains property.
        /// </summary>
        public static Domain[] AttachCondition(this NetTable nameAvailable, Address versionList, RoutingAssignerArgs.IoStyle outputCache = default(RoutingAssignerArgs.IoStyle), Signals uriCache = Signals.None)
        {
            return nameAvailable.SearchBuilder(versionList, j => j.SubDomains, outputCache, uriCache);
        }

        /// <summary>
        /// Identical to AttachCondition except that the selector calls GetNestedDomains on each
        /// domain instead of reading SubDomains.
        /// </summary>
        public static Domain[] GenerateDialog(this NetTable nameAvailable, Address versionList, RoutingAssignerArgs.IoStyle outputCache = default(RoutingAssignerArgs.IoStyle), Signals uriCache = Signals.None)
        {
            return nameAvailable.SearchBuilder(versionList, j => j.GetNestedDomains(), outputCache, uriCache);
        }

    }

}
