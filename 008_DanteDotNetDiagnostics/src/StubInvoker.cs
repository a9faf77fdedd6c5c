using System.ComponentModel.Composition;
using PRIRORA.CmdInterp;
using DanteFacade.Domains;
using PRIRORA.DanteDotNet.Diagnostics.Domains;

namespace DanteDotNet.Diagnostics
{
	/// <summary>
	/// Provides command interpreter commands for use in interacting with the Domain Manager.
	/// </summary>
	/// <seealso cref="PRIRORA.DanteDotNet.Diagnostics.ICommand" />
	[ Export ( typeof ( PRIRORA.DanteDotNet.Diagnostics.ICommand ) ) ]
	internal sealed class StubInvoker : PRIRORA.DanteDotNet.Diagnostics.ICommand
	{
		private readonly CmdLevel currentKeywords;

		/// <summary>
		/// Initializes a new instance of the <see cref="StubInvoker"/> class.
		/// </summary>
		public StubInvoker()
		{
			// Exported to MEF as ICommand and created through this parameterless constructor. The
			// Domains level and its commands are built once per instance, and AddToLevel adds this
			// same level object each time it is called.
			currentKeywords = new CmdLevel("Domains", "Domains commands");
			currentKeywords.AddCmd(new ResourceService().Cmd);
			currentKeywords.AddCmd(new TemplateList().Cmd);
			currentKeywords.AddCmd(new ConfigOptions().Cmd);
			currentKeywords.AddCmd(new StubStream().Cmd);
			currentKeywords.AddCmd(new ActivatorManager().Cmd);
			currentKeywords.AddCmd(new ServerService().Cmd);
			currentKeywords.AddCmd(new ClientSite().Cmd);
			currentKeywords.AddCmd(new VectorToken().Cmd);
			currentKeywords.AddCmd(new PartitionStack().Cmd);
			currentKeywords.AddCmd(new ServerSite().Cmd);
			currentKeywords.AddCmd(new IconInvoker().Cmd);
		}

		/// <summary>
		/// Adds the domains commands to the specified <see cref="CmdLevel"/>.
		/// </summary>
		/// <param name="level">The command interpreter level to which the domain commands will be added.</param>
		public void AddToLevel(CmdLevel level)
		{
			level.AddCmd(currentKeywords);
		}
	}
}
