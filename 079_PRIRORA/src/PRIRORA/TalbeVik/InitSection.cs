/*
 * Groups init steps into an ordered, nestable sequence: entries run one after another with the
 * same parameters, and an optional final entry runs afterwards even when an entry throws. A
 * section can run inline or on a pool task; in the second case PerformInit returns at once and the
 * parent carries on without waiting. Entries are placed relative to others by name or by instance,
 * and sections are found anywhere in the tree by name. Print writes the tree with indentation.
 */
namespace PRIRORA.TalbeVik
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Threading.Tasks;
    using PRIRORA.UtilsLib;
    using global::TalbeVik;

    public class InitSection : IPerformsInit
    {
        /// <summary>
        /// There is at most one final entry, and it is kept outside the ordered list, so the Add
        /// and Find methods never see it.
        /// </summary>
        private IPerformsInit finallyEntry;
        private readonly string name;
        private readonly bool onSeparateThread;
        private readonly LinkedList<IPerformsInit> entries = new LinkedList<IPerformsInit>();

        public InitSection(string name, bool onSeparateThread = false)
        {
            this.name = name;
            this.onSeparateThread = onSeparateThread;
        }

        public string Name => name;

        public bool OnSeparateThread => onSeparateThread;

        public void AddBefore(string nextEntryName, IPerformsInit entry)
        {
            // Matches the first entry with this exact name; if none matches, the assert fires and
            // the entry is not inserted.
            var entryFound = entries.FindByName(nextEntryName);
            if (entryFound != null)
            {
                this.entries.AddBefore(entryFound, entry);
            }
            else
            {
                PriroraAssert.Assert(false, "Could not find entry with name '" + nextEntryName + "' to add before.");
            }
        }

        public void AddBefore(IPerformsInit nextEntry, IPerformsInit entry)
        {
            // LinkedList.Find compares with Equals, which for InitElement, InitSection and the
            // event steps means the same instance.
            var nextInitEntryListNode = entries.Find(nextEntry);
            if (nextInitEntryListNode != null)
            {
                this.entries.AddBefore(nextInitEntryListNode, entry);
            }
            else
            {
                PriroraAssert.Assert(false, string.Format("Could not find entry '{0}' to add before.", nextEntry));
            }
        }

        public void AddAfter(string prevEntryName, IPerformsInit entry)
        {
            var entryFound = entries.FindByName(prevEntryName);
            if (entryFound != null)
            {
                this.entries.AddAfter(entryFound, entry);
            }
            else
            {
                PriroraAssert.Assert(false, "Could not find entry with name '" + prevEntryName + "' to add after.");
            }
        }

        public void AddAfter(IPerformsInit prevEntry, IPerformsInit entry)
        {
            var prevInitEntryListNode = entries.Find(prevEntry);
            if (prevInitEntryListNode != null)
            {
                this.entries.AddAfter(prevInitEntryListNode, entry);
            }
            else
            {
                PriroraAssert.Assert(false, string.Format("Could not find entry '{0}' to add after.", prevEntry));
            }
        }

        public void AddFirst(IPerformsInit entry)
        {
            entries.AddFirst(entry);
        }

        public void AddLast(IPerformsInit entry)
        {
            entries.AddLast(entry);
        }

        public void AddFinal(IPerformsInit entry)
        {
            if (finallyEntry != null)
            {
                PriroraAssert.Assert(false, "Already have a final entry of '" + finallyEntry.Name + "'.");
            }
            // Because the final entry is not in the list, it runs once after all entries, wherever
            // other entries were inserted.
            finallyEntry = entry;
        }

        public InitSection GetInitSection(string name)
        {
            // Searches depth-first over nested sections in list order and returns the first match;
            // the section itself and its final entry are not checked, and null means no match.
            foreach (var init in entries.OfType<InitSection>())
            {
                if (init.Name == name)
                    return init;
                var subSection = init.GetInitSection(name);
                if (subSection != null)
                    return subSection;
            }
            return null;
        }

        public void PerformInit(InitParameters parameters)
        {
            if (OnSeparateThread)
            {
                // The task is not awaited, so exceptions rethrown inside it fault the task and
                // never reach this caller. Steps after this section in the parent start at once,
                // and a wait/signal pair is needed if they depend on its work.
                Task.Run(() =>
                {
                    try
                    {
                        ThreadManager.AddAndSetDebugName("InitSection: " + Name);
                        PerformEntries(parameters);
                    }
                    catch (Exception e)
                    {
                        PriroraAssert.Assert(false, string.Format("InitSection '{0}': Initialisation failed with {1}", Name, e));
                        throw;
                    }
                    finally
                    {
                        try
                        {
                            // The final entry runs on the task's thread with the section's debug
                            // name still set, before that name is cleared.
                            finallyEntry?.PerformInit(parameters);
                            ThreadManager.ClearDebugName();
                        }
                        catch (Exception e)
                        {
                            PriroraAssert.Assert(false, string.Format("InitSection '{0}': Initialisation finally failed with {1}", Name, e));
                            throw;
                        }
                    }
                });
            }
            else
            {
                try
                {
                    // An exception from any entry skips the rest of the list but still runs the
                    // final entry; if the final entry also throws, its exception replaces the
                    // first.
                    PerformEntries(parameters);
                }
                catch (Exception e)
                {
                    PriroraAssert.Assert(false, string.Format("InitSection '{0}': Initialisation failed with {1}", Name, e));
                    throw;
                }
                finally
                {
                    try
                    {
                        finallyEntry?.PerformInit(parameters);
                    }
                    catch (Exception e)
                    {
                        PriroraAssert.Assert(false, string.Format("InitSection '{0}': Initialisation finally failed with {1}", Name, e));
                        throw;
                    }
                }
            }
        }

        public void Print(StringBuilder stringBuilder, String prefix = "")
        {
            // Each nesting level adds four spaces: a section Boot holding step Load prints "Boot:"
            // then "    Load", followed by "Boot finally:" and the indented final entry if one is
            // set.
            var prefixIndent = prefix + "    ";

            stringBuilder.Append(prefix).Append(Name).Append(OnSeparateThread ? " (on separate thread)" : "").AppendLine(":");
            foreach (var element in entries)
            {
                element.Print(stringBuilder, prefixIndent);
            }
            if (finallyEntry != null)
            {
                stringBuilder.Append(prefix).Append(Name).AppendLine(" finally:");
                finallyEntry.Print(stringBuilder, prefixIndent);
            }
        }

        private void PerformEntries(InitParameters parameters)
        {
            // Enumerating a LinkedList throws if the list is changed during the loop, so entries
            // must not be added to this section while it runs.
            foreach (var element in entries)
            {
                element.PerformInit(parameters);
            }
        }
    }
}
