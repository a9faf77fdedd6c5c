using System;
using System.Reflection;

// Information about this assembly is defined by the following attributes. 

[assembly: AssemblyTitle("NetworkServiceManager")]
[assembly: AssemblyDescription("")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("")]
[assembly: AssemblyProduct("")]
[assembly: AssemblyCopyright("Copyright ©  2017")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]

// The assembly version has the format "{Major}.{Minor}.{Build}.{Revision}".

[assembly: AssemblyVersion("1.9.5.36535")]

[assembly: NetworkServiceManager.AssemblyInfo("AssemblyInfo.cs")]

namespace NetworkServiceManager
{
	/// <summary>
	/// Carries a name string on the assembly and keeps no value from it.
	/// </summary>
	internal class AssemblyInfoAttribute : Attribute
	{
		public AssemblyInfoAttribute(string str)
		{
		}
	}
}
