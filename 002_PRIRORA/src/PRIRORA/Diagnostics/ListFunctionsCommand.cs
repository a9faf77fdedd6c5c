/*
 * Lets a diagnostic command list assignable functions, optionally narrowed by name, regularity,
 * regular and index options. A derived class sets Cmd. When the command runs, the derived class
 * passes its queries through AddFiltersToQuery and then RunQueries. Filters are delegates bound to
 * one FilterSet that holds the parsed option values, so matching happens whenever a query runs.
 * RunQueries first offers the combined results of every query to CSV export, and prints to the
 * console only when that export does not happen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.CmdInterp;
using PRIRORA.Diagnostics;
using PRIRORA.Diagnostics.Csv;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.Diagnostics
{
    internal abstract class ListFunctionsCommand
    {
        /// <summary>
        /// These strings must equal the long names of the matching Argument fields below, because
        /// AddFiltersToQuery looks up the user's values by them.
        /// </summary>
        private const string NameOption = "name";
        private const string RegularityOption = "regularity";
        private const string RegularOption = "regular";
        private const string IndexOption = "index";

        private CmdInterp.Cmd cmd;

        protected ListFunctionsCommand()
        {
        }

        protected static readonly CmdInterp.Argument name = new SwitchValueArgument('n', "name", "Function name enclosed in quotes.");
        protected static readonly CmdInterp.Argument regularity = new SwitchValueArgument('a', "regularity", "Function AssignerRegularity.");
        protected static readonly CmdInterp.Argument regular = new SwitchValueArgument('r', "regular", "Function regular.");
        protected static readonly CmdInterp.Argument index = new SwitchValueArgument('i', "index", "Function index.");

        /// <summary>
        /// Builds a new array on each get, so a caller can change the array it receives without
        /// affecting other commands. The array ends with the CSV file path argument that RunQueries
        /// relies on.
        /// </summary>
        protected static CmdInterp.Argument[] StandardArguments
        {
            get
            {
                return new CmdInterp.Argument[]
                {
                    name, regularity, regular, index, CsvExtensions.FilePathArgument,
                };
            }
        }

        public CmdInterp.Cmd Cmd
        {
            get { return this.cmd; }
            protected set { this.cmd = value; }
        }

        /// <summary>
        /// Adds one filter per option the user supplied; options left out add no filter, so an
        /// unfiltered query returns every function. Filters read fields of one FilterSet instance
        /// captured by the delegates.
        /// </summary>
        protected virtual Query<AssignableFunction> AddFiltersToQuery(UserArgumentValues args, Query<AssignableFunction> result)
        {
            var functionArgs = new FilterSet();
            // Each out parameter writes straight into the FilterSet field that the filter added on
            // the next line reads later.
            if (args.GetValueForArgument(ListFunctionsCommand.NameOption, out functionArgs.name))
            {
                result.AddFilter(functionArgs.FilterByName);
            }

            if (args.GetEnumValueForArgument(ListFunctionsCommand.RegularityOption, out functionArgs.regularity))
            {
                result.AddFilter(functionArgs.FilterByRegularity);
            }

            // Example: supplying regular 3 and index 0 adds two filters that keep functions whose
            // Id has Regular 3 and Index 0, while name and regularity impose nothing.
            if (args.GetInt32ValueForArgument(ListFunctionsCommand.RegularOption, out functionArgs.regular))
            {
                result.AddFilter(functionArgs.FilterByRegular);
            }

            if (args.GetInt32ValueForArgument(ListFunctionsCommand.IndexOption, out functionArgs.index))
            {
                result.AddFilter(functionArgs.FilterByIndex);
            }

            return result;
        }

        public void RunQueries(UserArgumentValues args, params Query<AssignableFunction>[] queries)
        {
            // The results of all queries are chained into one sequence for export. When
            // TryExportToCsvFile returns true, nothing is printed.
            if (queries.SelectMany(
                    q => q.Run())
                .TryExportToCsvFile(args))
            {
                return;
            }

            // Each query's Run is called again here, separately from the sequence offered to
            // export, and its results are printed in blocks of 100.
            foreach (var q in queries)
            {
                // A query with any filters uses the detailed Show form. An unfiltered query prints
                // each function followed by its control connections.
                var printFunction = q.NumFilters > 0 ? ShowFunction : (Action<AssignableFunction>) PrintFunction;
                q.Run()
                    .PrintInBlocks(printFunction, 100);
            }
        }

        protected static void ShowFunction(AssignableFunction ctrl)
        {
            ctrl.Show("  ");
            Console.WriteLine();
        }

        protected static void PrintFunction(AssignableFunction function_)
        {
            Console.WriteLine("{0}", function_);
            Console.WriteLine("{0}", function_.DescribeControlConnections("    "));
        }

        /// <summary>
        /// Holds the option values of one command run; its matcher methods compare each function's
        /// Id against them.
        /// </summary>
        private sealed class FilterSet
        {
            public string name;
            public AssignerRegularity regularity;
            public int regular;
            public int index;

            public IEnumerable<AssignableFunction> FilterByName(IEnumerable<AssignableFunction> functions)
            {
                return functions.Where(NameMatches);
            }

            public bool NameMatches(AssignableFunction function_)
            {
                // Case-sensitive substring test: a name option of "Vol" matches "MasterVol" but
                // not "vol".
                return function_.Id.Name.Contains(this.name);
            }

            public IEnumerable<AssignableFunction> FilterByRegularity(IEnumerable<AssignableFunction> functions)
            {
                return functions.Where(RegularityMatches);
            }

            public bool RegularityMatches(AssignableFunction function_)
            {
                return function_.Id.Regularity == this.regularity;
            }

            public IEnumerable<AssignableFunction> FilterByRegular(IEnumerable<AssignableFunction> functions)
            {
                return functions.Where(RegularMatches);
            }

            public bool RegularMatches(AssignableFunction function_)
            {
                return function_.Id.Regular == this.regular;
            }

            public IEnumerable<AssignableFunction> FilterByIndex(IEnumerable<AssignableFunction> functions)
            {
                return functions.Where(IndexMatches);
            }

            public bool IndexMatches(AssignableFunction function_)
            {
                return function_.Id.Index == this.index;
            }
        }
    }
}
