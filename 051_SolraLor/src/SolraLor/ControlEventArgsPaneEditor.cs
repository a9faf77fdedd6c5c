/*
 * Builds a console command that takes a parameter UID, looks the parameter up by its runtime UID
 * and prints it through a ParametersPrinter bound to the net manager given at construction. Each
 * read of ExtractDrive creates a new command object, which calls PrintParameter when run and
 * prints either a summary or, with the switch, verbose detail.
 */
#region Imports

using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Diagnostics.Parameters;
using PRIRORA.SolraLor.Parameters;

#endregion //Imports

namespace SolraLor
{
  internal sealed class ControlEventArgsPaneEditor
  {
    #region Constructors

    internal ControlEventArgsPaneEditor(NetManager netManager)
    {
      this.netManager = netManager;
    }

    #endregion //Constructors

    #region Properties

    public CmdBase ExtractDrive
    {
      get
      {
        // The switch's short form is the first character of VerboseArgumentName, so 'v' for
        // "verbose".
        return new Cmd(
          "Parameter",
          "Displays information about parameters.",
          PrintParameter,
          new MandatoryArgument(UidArgumentName, "Parameter UID to find."),
          new SwitchArgument(VerboseArgumentName.ToCharArray()[0], VerboseArgumentName, "Print verbose information instead of a summary.")
          );
      }
    }

    #endregion //Properties

    #region Methods

    private void PrintParameter(UserArgumentValues arguments)
    {
      uint uid;
      // If the uid argument is absent or does not yield a 32-bit unsigned value, the method
      // returns without printing anything itself.
      if (!arguments.GetUInt32ValueForArgument(UidArgumentName, out uid))
      {
        return;
      }
      var parameter = Parameter.LookupByRuntimeUId(uid);
      if (parameter == null)
      {
        Console.WriteLine(string.Format("No parameter associated with UID {0}.", uid));
        return;
      }
      var verbose = arguments.ArgumentIsPresent(VerboseArgumentName);
      // The printer is wrapped in a single-element array for printing and disposed as soon as that
      // one call ends.
      using (var printer = new ParametersPrinter(netManager))
      {
        printer.Print(new[] {parameter}, verbose);
      }
    }

    #endregion //Methods

    #region Fields

    private const string UidArgumentName = "uid";
    private const string VerboseArgumentName = "verbose";

    private readonly NetManager netManager;

    #endregion //Fields
  }
}
