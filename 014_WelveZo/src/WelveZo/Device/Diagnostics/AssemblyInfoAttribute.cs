using System;
using System.ComponentModel.Composition;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.WelveZo.Diagnostics;
using PRIRORA.WelveZo.Ownership;

namespace WelveZo.Device.Diagnostics
{
	/// <summary>
	/// Assembly-wide metadata.
	/// </summary>
	internal class AssemblyInfoAttribute : Attribute
	{
		/// <summary>
		/// Per-assembly metadata.
		/// </summary>
		/// <param name="str">AssemblyInfo string.</param>
		public AssemblyInfoAttribute(String str) {}
	}
}
