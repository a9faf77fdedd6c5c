using System;
using System.ComponentModel.Composition;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Diagnostics.Init;
using PRIRORA.SolraLor.GenericControl.Diagnostics;
using PRIRORA.UtilsLib.Platform.Composition;

namespace SolraLor.GenericControl
{
	/// <summary>
	///     <para>Used as a base class for imported diagnostic command classes.</para>
	/// </summary>
	internal abstract class DiagnosticCommand : ICommand
	{
		/// <summary>
		/// Base for imported commands. Cmd throws NotSupportedException, so each concrete command
		/// must supply its own.
		/// </summary>
		protected DiagnosticCommand()
		{
		}

		CmdBase ICommand.Cmd => throw new NotSupportedException();
	}


	/// <summary>
	///     <para>Adds commands to the server's command line.</para>
	/// </summary>
	[ PartCreationPolicy( CreationPolicy.Shared ) ]
	[ Export( typeof( IServerBootstrapComponent ) ) ]
	internal sealed class GenericControlCommandImporter : InitComponentImporter<ICommand>,
	                                                      IServerBootstrapComponent
	{
		/// <summary>
		/// One shared command level groups every imported GenericControl command.
		/// </summary>
		private readonly CmdLevel commandLevel =
			new CmdLevel( "GenericControl", "Commands related to SolraLor.GenericControl." );

		/// <summary>
		///     <para>Creates an instance of <see cref="GenericControlCommandImporter"/>.</para>
		/// </summary>
		private GenericControlCommandImporter()
		{
			TraceConstruction();
		}

		/// <summary>
		///     <para>Traces the construction of this component.</para>
		/// </summary>
		public void TraceConstruction()
		{
			this.TraceConstructionExtension();
		}

		/// <summary>
		/// MEF is calling, when all components and composition elements should be in place.
		/// </summary>
		protected override void HandleImportsSatisfied()
		{
			// The base import handling must finish first so Components is filled. The level is
			// added to the SolraLor tree before any commands are attached to it.
			base.HandleImportsSatisfied();

			// Hook our command-level into the parent structure:
			SolraLorCmdLevel.AddCmd( commandLevel );

			// Hook all commands imported into the component system into this command level:
			foreach( var component in Components )
				commandLevel.AddCmd( component.Cmd );
		}
	}
}
