using System;
using PRIRORA.CmdInterp;
using DanteFacade.Domains;
using PRIRORA.DanteDotNet.Diagnostics.Domains;

namespace DanteDotNet.Diagnostics
{
	using static System.Console;

	/// <summary>
	/// Disconnects from the Domain Manager (Terminate connection).
	/// </summary>
	internal sealed class ResourceService : PRIRORA.DanteDotNet.Diagnostics.Domains.Command
	{
		/// <summary>Gets the command interpreter command instance for this command.</summary>
		public override Cmd Cmd
		{
			get
			{
				return new Cmd("Disconnect", "Terminate a connection to the domain manager",
					CloseToolbar);
			}
		}

		private void CloseToolbar ( )
		{
			// Nothing is printed when the request is made. The callback prints the request itself
			// and whether it succeeded.
			PRIRORA.DanteDotNet.DanteAPI.DomainHandler.RequestDisconnect ( new DomainHandlerRequest
				{ Callback = request => WriteLine ( "Request ({0}) {1}" , request , request.WasSuccessful ? "succeeded" : "failed" ) }
			) ;
		}
	}
}
