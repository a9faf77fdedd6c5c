/*
 * Sets the assembly's metadata through the standard reflection and interop attributes. It also
 * declares AssemblyInfoAttribute, a local attribute type that carries a free-text description of
 * the driver. That attribute's constructor accepts the text and stores nothing, so no member of
 * the attribute exposes it. The text survives only as attribute data in the assembly's metadata.
 */
using System.Runtime.InteropServices;
using MixedFormatStageBox.Driver;

[assembly: System.Reflection.AssemblyVersion("1.11.6.44902")]
[assembly: Guid("0fd06f74-dd64-4b7d-bd02-d1b97c784b60")]
[assembly: System.Reflection.AssemblyTitle("MixedFormatStageBox.Driver")]
[assembly: ComVisible(false)]
[assembly: System.Reflection.AssemblyFileVersion("1.11.6.44902")]
[assembly: System.Reflection.AssemblyProduct("MixedFormatStageBox.Driver")]
[assembly: System.Reflection.AssemblyDelaySign(false)]
[assembly: System.Reflection.AssemblyCompany("Example Audio Systems")]
[assembly: AssemblyInfo("This DLL contains the driver for the radio input channel IO modules of a MixedFormatStageBox.\n\r                              The driver allows the parameters of the device to be accessed and - for those that have an\n\r                              appropriate ReadWriteSubscription - changed.\n\r                              The name of any particular parameter is defined by the ParameterId in the\n\r                              MixedFormatStageBox.MixedFormatStageBoxModule library. This library also allows the name,\n\r                              description, underlying type, min and max values and default values of the parameters to\n\r                              be obtained. These are typically used by a user interface, if present, to construct controls\n\r                              for the parameter.\n\r                              Parameter values can be obtained from and set to the device either in string format or as\n\r                              the underlying type.\n\r                              Derived properties of the parameters such as min and/or max values can also be read\n\r                              (this is not possible for string parameters).")]
[assembly: System.Reflection.AssemblyDescription("")]
[assembly: System.Reflection.AssemblyCopyright("Copyright © Example Audio Systems 2023")]
[assembly: System.Reflection.AssemblyTrademark("")]

namespace MixedFormatStageBox.Driver
{
  /// <summary>
  /// No AttributeUsage is declared, so the defaults apply: any target, and at most one use per
  /// target.
  /// </summary>
  internal class AssemblyInfoAttribute : System.Attribute
  {
    /// <summary>
    /// The argument is discarded, because the constructor body is empty.
    /// </summary>
    public AssemblyInfoAttribute(string str)
    {
    }
  }
}
