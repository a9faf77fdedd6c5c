/*
 * Builds control listings for diagnostic commands. A subclass offers the standard switch
 * arguments, passes the user's values through AddFiltersToQuery to narrow a query over
 * AssignableControl, and then hands one or more queries to RunQueries. RunQueries concatenates
 * their results and either writes them to a CSV file or prints them to the console in blocks of
 * 100.
 */
namespace PRIRORA.Diagnostics {
    using NetworkTypes;
    using AssignerLib;
    using CmdInterp;
    using Diagnostics;
    using Diagnostics.Csv;
    using System;
    using System.Linq;

    /// <summary>
    /// Base class for commands that need to report Control data.
    /// </summary>
    abstract class ListControlsCommand {
        /// <summary>
        /// These keys link each switch defined below to the lookup of its value in
        /// AddFiltersToQuery, so a key must stay the same in both places.
        /// </summary>
        private const string NameKey = "name";
        private const string RegularityKey = "regularity";
        private const string RegularKey = "regular";
        private const string IndexKey = "index";

        protected ListControlsCommand() { }

        protected static readonly Argument name =
                               new SwitchValueArgument('n', NameKey, "Control name enclosed in quotes.");
        protected static readonly Argument regularity =
                               new SwitchValueArgument('a', RegularityKey, "Control AssignerRegularity.");
        protected static readonly Argument regular =
                               new SwitchValueArgument('r', RegularKey, "Control regular.");
        protected static readonly Argument index =
                               new SwitchValueArgument('i', IndexKey, "Control index.");

        /// <summary>
        /// A new array is built on each read, so a caller may change the array it gets without
        /// affecting other callers.
        /// </summary>
        protected static Argument[] StandardArguments {
            get {
                return new Argument[]{
                    name,
                    regularity,
                    regular,
                    index,
                    CsvExtensions.FilePathArgument
            };
            }
        }

        /// <summary>
        /// Set and get cmd member.
        /// </summary>
        public Cmd Cmd { get; protected set; }

        /// <summary>
        /// Adds filters to the query based on the arguments given.
        /// </summary>
        /// <param name="values">Arguments.</param>
        /// <param name="query">Query.</param>
        /// <returns></returns>
        protected virtual Query<AssignableControl> AddFiltersToQuery(UserArgumentValues values, Query<AssignableControl> query) {
            string name;
            AssignerRegularity regularity;
            int regular, index;

            // A filter is added only when its argument was given and parsed, so missing switches
            // leave the query unfiltered on that field. The name match is a case-sensitive
            // substring test, so "Fad" matches "MainFader".
            if (values.GetValueForArgument(NameKey, out name)) {
                query.AddFilter(controls => controls.Where(control => control.Id.Name.Contains(name)));
            }

            if (values.GetEnumValueForArgument(RegularityKey, out regularity)) {
                query.AddFilter(controls => controls.Where(control => control.Id.Regularity == regularity));
            }

            if (values.GetInt32ValueForArgument(RegularKey, out regular)) {
                query.AddFilter(controls => controls.Where(control => control.Id.Regular == regular));
            }

            if (values.GetInt32ValueForArgument(IndexKey, out index)) {
                query.AddFilter(controls => controls.Where(control => control.Id.Index == index));
            }

            return query;
        }

        /// <summary>
        /// Runs the query and displays the results.
        /// </summary>
        /// <param name="values">Arguments.</param>
        /// <param name="queries">Queries.</param>
        public void RunQueries(UserArgumentValues values, params Query<AssignableControl>[] queries) {
            // Results follow the order of the queries passed, and a control returned by two
            // queries appears twice.
            var controls = queries.SelectMany(query => query.Run());

            if (controls.TryExportToCsvFile(values)) return;

            // The controls are turned into an array before printing, which is done in blocks of
            // 100.
            ResultOutput.PrintInBlocks(controls.ToArray(), PrintControl, 100);
        }

        /// <summary>
        /// Prints two lines for each control: its ToString text, then its name and function.
        /// </summary>
        protected static void PrintControl(AssignableControl control) {
            Console.WriteLine("{0}", control);
            Console.WriteLine("{0}", control.DisplayNameAndFunction());
        }
    }
}
