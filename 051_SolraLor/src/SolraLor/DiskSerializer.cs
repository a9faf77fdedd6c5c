using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.SolraLor.Diagnostics.Parameters;

namespace SolraLor
{
	/// <summary>
	/// Assistant to register commands with the cli.
	/// </summary>
	internal sealed class DiskSerializer
	{
		private const string UidArgument = "uid";
		private const string VerboseArgument = "verbose";

		private readonly NetManager netManager;

		/// <summary>
		/// Construct a parameter information assistant.
		/// </summary>
		/// <param name="netManager">The net manager to access parameter manager from.</param>
		internal DiskSerializer(NetManager netManager)
		{
			this.netManager = netManager;
		}

		/// <summary>
		/// The command which will display information about a specified parameter.
		/// </summary>
		public CmdBase QuoteSolution
		{
			get
			{
				return new Cmd("Parameter", 
				               "Displays information about parameters.",
				               Execute,
				               new MandatoryArgument(UidArgument,
				                                     "Parameter UID to find."),
				               new SwitchArgument('v',
				                                  VerboseArgument,
				                                  "Print verbose information instead of a summary."));
			}
		}

		/// <summary>
		/// Execute the parameter information assistant.
		/// </summary>
		private void Execute(UserArgumentValues arguments)
		{
			UInt32 tag;
			// A missing or non-numeric UID ends the command silently with no output.
			if (!arguments.GetUInt32ValueForArgument(UidArgument, out tag)) return;

			// The UID is looked up among parameters registered at run time; an unknown value
			// prints a message and stops.
			Parameter parameter = Parameter.LookupByRuntimeUId(tag);
			if (parameter == null)
			{
				Console.WriteLine(string.Format("No parameter associated with UID {0}.", tag));
				return;
			}

			bool verbose = arguments.ArgumentIsPresent(VerboseArgument);
			// The printer is disposed after printing; the single parameter is wrapped in an array
			// because Print takes a set.
			using (ParametersPrinter printer = new ParametersPrinter(netManager))
				printer.Print(new Parameter[] { parameter }, verbose);
		}
	}
}
