/*
 * Registers one command that lists assignable functions, optionally narrowed by name substring,
 * regularity, regular value and index. When the command runs, each switch the user supplied adds
 * one filter to a FilterSet, and ApplyAll chains those filters over whatever sequence the
 * getResults delegate feeds it. With at least one filter, ApplyAll is passed to getResults and
 * each match is printed through Show. With none, getResults receives null and each function is
 * printed as its ToString text followed by its GenerateProject output.
 */
namespace PRIRORA.Assigner
    {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using PRIRORA.AssignerLib;
    using PRIRORA.CmdInterp;
    using PRIRORA.NetworkTypes;

    internal sealed class ContextDictionary
        {
        const string NameArg = "function name";
        const string RegularityArg = "regularity";
        const string RegularArg = "regular";
        const string IndexArg = "index";
        /// <summary>
        /// Supplied by the owner; it receives either a filtering function or null and returns the
        /// functions to print.
        /// </summary>
        private readonly ResultOutput.GetResults<AssignableFunction> getResults;

        public ContextDictionary(CmdLevel cmdLevel, string cmdName, string cmdHelp,
                                         ResultOutput.GetResults<AssignableFunction> results)
            {
            getResults = results;
            cmdLevel.AddCmd(new Cmd(cmdName, cmdHelp, ListFunctions,
                                      new SwitchValueArgument('n', NameArg, "Function name enclosed in single quotes"),
                                      new SwitchValueArgument('a', RegularityArg, "Function AssignerRegularity"),
                                      new SwitchValueArgument('r', RegularArg, "Function regular"),
                                      new SwitchValueArgument('i', IndexArg, "Function index")));
            }

        private void ListFunctions(UserArgumentValues args)
            {
            var ds = new FilterSet();

            // ls and ds.filters are the same list, so each Add below is what ApplyAll later walks.
            var ls = ds.filters = new List<Func<IEnumerable<AssignableFunction>, IEnumerable<AssignableFunction>>>();

            // Filters are added in the order name, regularity, regular, index, and only for
            // switches whose reader call returns true.
            if (args.GetValueForArgument(NameArg, out ds.name)) ls.Add(ds.FilterByName);

            if (args.GetEnumValueForArgument(RegularityArg, out ds.regularity)) ls.Add(ds.FilterByRegularity);

            if (args.GetInt32ValueForArgument(RegularArg, out ds.regular)) ls.Add(ds.FilterByRegular);

            if (args.GetInt32ValueForArgument(IndexArg, out ds.index)) ls.Add(ds.FilterByIndex);

            if (ds.filters.Count > 0) ResultOutput.PrintInBlocks(getResults.Invoke(ds.ApplyAll), ShowFunction, 100);

            else ResultOutput.PrintInBlocks(getResults.Invoke(null), PrintFunction, 100);
            }

        private static void ShowFunction(AssignableFunction function)
            {
            function.Show("  ");
            Console.WriteLine();
            }

        private static void PrintFunction(AssignableFunction function)
            {
            Console.WriteLine("{0}", function);
            Console.WriteLine("{0}", function.GenerateProject("    "));
            }


        /// <summary>
        /// Holds the parsed switch values so that its instance methods can serve as filter and
        /// predicate delegates.
        /// </summary>
        private sealed class FilterSet
            {
            public List<Func<IEnumerable<AssignableFunction>, IEnumerable<AssignableFunction>>> filters;
            public string name;
            public AssignerRegularity regularity;
            public int regular;
            public int index;

            public IEnumerable<AssignableFunction> FilterByName(IEnumerable<AssignableFunction> items)
                {
                return items.Where(NameMatches);
                }

            public IEnumerable<AssignableFunction> FilterByRegularity(IEnumerable<AssignableFunction> items)
                {
                return items.Where(RegularityMatches);
                }

            public IEnumerable<AssignableFunction> FilterByRegular(IEnumerable<AssignableFunction> items)
                {
                return items.Where(RegularMatches);
                }

            public IEnumerable<AssignableFunction> FilterByIndex(IEnumerable<AssignableFunction> items)
                {
                return items.Where(IndexMatches);
                }

            /// <summary>
            /// Folds the filters left to right, each wrapping the previous result in a deferred
            /// Where. With -n and -i given, items pass the name test and then the index test, and
            /// nothing is evaluated until the printer enumerates the result.
            /// </summary>
            public IEnumerable<AssignableFunction> ApplyAll(IEnumerable<AssignableFunction> items)
                {
                return filters.Aggregate(items, ApplyFilter);
                }

            public bool NameMatches(AssignableFunction function)
                {
                // string.Contains is an ordinal, case-sensitive substring test, so a name of Pump
                // matches MainPump but not mainpump.
                return function.Id.Name.Contains(name);
                }

            public bool RegularityMatches(AssignableFunction function)
                {
                return function.Id.Regularity == regularity;
                }

            public bool RegularMatches(AssignableFunction function)
                {
                return function.Id.Regular == regular;
                }

            public bool IndexMatches(AssignableFunction function)
                {
                return function.Id.Index == index;
                }

            private static IEnumerable<AssignableFunction> ApplyFilter(
                IEnumerable<AssignableFunction> items,
                Func<IEnumerable<AssignableFunction>, IEnumerable<AssignableFunction>> filter)
                {
                return filter(items);
                }
            }
        }
    }
