/*
 * Sets the assembly metadata and declares an attribute whose constructor takes a string and
 * ignores it.
 */
using System;
using System.Reflection;

[assembly: AssemblyTitle("StatusBar")]
[assembly: AssemblyDescription("")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("")]
[assembly: AssemblyProduct("StatusBar")]
[assembly: AssemblyCopyright("Copyright ©  2013")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]

[assembly: AssemblyVersion("1.11.6.*")]
namespace StatusBar
{
    class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {

        }
    }

}
