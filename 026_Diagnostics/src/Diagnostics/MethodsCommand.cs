namespace Diagnostics
{
    using System;
    using System.Linq;
    using PRIRORA.Diagnostics.DispatcherWork;
    using PRIRORA.CmdInterp;

    /// <summary>
    /// An aggregation of all console commands supporting
    /// Dispatcher method-call profiling.
    /// </summary>
    internal sealed class MethodsCommand
    {
        private const string FilterArgumentName = "filter";
        private readonly PRIRORA.Diagnostics.DispatcherWork.DispatcherProfiler profiler;
        private PRIRORA.CmdInterp.Cmd cmd;

        /// <summary>
        /// Initializes a new instance of the <see cref="MethodsCommand"/> class.
        /// </summary>
        /// <param name="profiler">
        /// The PRIRORA Dispatcher profiler instance.
        /// </param>
        public MethodsCommand(PRIRORA.Diagnostics.DispatcherWork.DispatcherProfiler profiler)
        {
            this.profiler = profiler;
            this.Cmd = new Cmd(
                "METHods",
                "Prints unique methods that have been called by dispatcher operations.",
                this.HandleInput,
                new OptionalArgument(FilterArgumentName, "Only methods containing the provided string will be displayed."));
        }

        /// <summary>
        /// Gets the root command.
        /// </summary>
        public PRIRORA.CmdInterp.Cmd Cmd
        {
            get
            {
                return cmd;
            }
            private set
            {
                cmd = value;
            }
        }

        /// <summary>
        /// Handles parsed user input.
        /// </summary>
        /// <param name="args">
        /// The user input argument structure.
        /// </param>
        private void HandleInput(PRIRORA.CmdInterp.UserArgumentValues args)
        {
            // AsEnumerable lets the optional filter and the ordering be chained lazily before
            // printing.
            var methods = this.profiler.MethodCallProfiler.LoadOutline.AsEnumerable();

            if (args.GetValueForArgument(FilterArgumentName, out string filter))
            {
                // Filtering is a case-sensitive substring match on the method name.
                methods = methods.Where(i => i.Contains(filter));
            }

            // Output is sorted with the default string comparer, so ordering follows the current
            // culture.
            foreach (var method in methods.OrderBy(i => i))
            {
                Console.WriteLine(method);
            }
        }
    }
}
