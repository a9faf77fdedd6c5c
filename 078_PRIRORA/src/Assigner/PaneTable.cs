/*
 * Registers one command that lists assignable controls, optionally narrowed by name substring,
 * regularity, regular value and index. Each switch present adds one filter to a FilterSet, whose
 * ApplyAll chains the filters in that order. ApplyAll goes to the getResults delegate when any
 * filter exists, and null goes to it otherwise. Both branches print the same way: each control's
 * ToString text, then its UpdateMethod result.
 */
namespace PRIRORA.Assigner
    {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using PRIRORA.AssignerLib;
    using PRIRORA.CmdInterp;
    using PRIRORA.NetworkTypes;

    internal sealed class PaneTable
        {
        const string NameArg = "control name";
        const string RegularityArg = "regularity";
        const string RegularArg = "regular";
        const string IndexArg = "index";
        private readonly ResultOutput.GetResults<AssignableControl> getResults;

        public PaneTable(CmdLevel cmdLevel, string cmdName, string cmdHelp,
                                         ResultOutput.GetResults<AssignableControl> results)
            {
            getResults = results;
            cmdLevel.AddCmd(new Cmd(cmdName, cmdHelp, ListControls,
                                      new SwitchValueArgument('n', NameArg, "Control name enclosed in single quotes"),
                                      new SwitchValueArgument('a', RegularityArg, "Control AssignerRegularity"),
                                      new SwitchValueArgument('r', RegularArg, "Control regular"),
                                      new SwitchValueArgument('i', IndexArg, "Control index")));
            }

        private void ListControls(UserArgumentValues args)
            {
            var ds = new FilterSet();

            // Assigning the new list to both ls and ds.filters means the filters added through ls
            // are the ones ApplyAll uses.
            var ls = ds.filters = new List<Func<IEnumerable<AssignableControl>, IEnumerable<AssignableControl>>>();

            // A filter is added only when the argument reader returns true for that switch, so an
            // omitted switch imposes no test.
            if (args.GetValueForArgument(NameArg, out ds.name)) ls.Add(ds.FilterByName);

            if (args.GetEnumValueForArgument(RegularityArg, out ds.regularity)) ls.Add(ds.FilterByRegularity);

            if (args.GetInt32ValueForArgument(RegularArg, out ds.regular)) ls.Add(ds.FilterByRegular);

            if (args.GetInt32ValueForArgument(IndexArg, out ds.index)) ls.Add(ds.FilterByIndex);

            // null tells getResults there is no filter, so ApplyAll is never passed with an empty
            // filter list.
            var ts = ls.Count > 0 ? getResults.Invoke(ds.ApplyAll) : getResults.Invoke(null);

            ResultOutput.PrintInBlocks(ts, PrintControl, 100);
            }

        private static void PrintControl(AssignableControl control)
            {
            Console.WriteLine("{0}", control);
            Console.WriteLine("{0}", control.UpdateMethod());
            }

        /// <summary>
        /// Carries the switch values as fields so its methods can be bound as delegates without
        /// capturing locals.
        /// </summary>
        private sealed class FilterSet
            {
            public List<Func<IEnumerable<AssignableControl>, IEnumerable<AssignableControl>>> filters;
            public string name;
            public AssignerRegularity regularity;
            public int regular;
            public int index;

            public IEnumerable<AssignableControl> FilterByName(IEnumerable<AssignableControl> items)
                {
                return items.Where(NameMatches);
                }

            public IEnumerable<AssignableControl> FilterByRegularity(IEnumerable<AssignableControl> items)
                {
                return items.Where(RegularityMatches);
                }

            public IEnumerable<AssignableControl> FilterByRegular(IEnumerable<AssignableControl> items)
                {
                return items.Where(RegularMatches);
                }

            public IEnumerable<AssignableControl> FilterByIndex(IEnumerable<AssignableControl> items)
                {
                return items.Where(IndexMatches);
                }

            /// <summary>
            /// Aggregate starts from items and applies each filter to the previous output. Each
            /// step is a deferred Where, so with regularity and index set a control must pass both
            /// tests, and those tests are checked only when PrintInBlocks enumerates.
            /// </summary>
            public IEnumerable<AssignableControl> ApplyAll(IEnumerable<AssignableControl> items)
                {
                return filters.Aggregate(items, ApplyFilter);
                }

            public bool NameMatches(AssignableControl control)
                {
                // This is an ordinal, case-sensitive substring match, so a name of Valve matches
                // InletValve.
                return control.Id.Name.Contains(name);
                }

            public bool RegularityMatches(AssignableControl control)
                {
                return control.Id.Regularity == regularity;
                }

            public bool RegularMatches(AssignableControl control)
                {
                return control.Id.Regular == regular;
                }

            public bool IndexMatches(AssignableControl control)
                {
                return control.Id.Index == index;
                }

            private static IEnumerable<AssignableControl> ApplyFilter(
                IEnumerable<AssignableControl> items,
                Func<IEnumerable<AssignableControl>, IEnumerable<AssignableControl>> filter)
                {
                return filter(items);
                }
            }
        }
    }
