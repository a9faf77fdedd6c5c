/*
 * Lists permissions through the 'SHOW' command. ShowPermissions starts from every permission the
 * PermissionsManager holds. It narrows the list with each optional filter given: client, target,
 * priority and ownership level. Any filter value that cannot be resolved or parsed stops the
 * command with a message. Each remaining permission is printed on its own indented line.
 */
using PRIRORA.SolraLor.Permissions;
using PRIRORA.NetworkTypes;
using PRIRORA.SolraLor.Domains;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using System.Collections.Generic;
using System;

namespace SolraLor 
{
	/// <summary>
	/// Command builder for 'SHOW' command
	/// </summary>
	internal sealed class PageLayout
	{
		private readonly DomainsManager domainsManager;
		private readonly PermissionsManager permissionsManager;

		internal PageLayout(DomainsManager domainsManager, PermissionsManager permissionsManager)
		{
			this.domainsManager = domainsManager;
			this.permissionsManager = permissionsManager;
		}

        internal CmdBase GenerateAspect
		{
			get
			{
				return new Cmd("SHOW", 
					  "Show permissions.",
					  ShowPermissions,
					  new SwitchValueArgument('c', "appliesTo", 
												"Domain to which permissions apply {0}", 
												"(numerical Host ID OR a name string)"),
					  new SwitchValueArgument('d', "target", 
												"Domain targeted by the permissions {0}", 
												"(dot-separated, numerical address OR domain name)"),
					  new SwitchValueArgument('p', "priority", "Priority of the client with respect to other clients (Interruptible, Overriding or Exclusive)"),
					  new SwitchValueArgument('l', "level", "Level of ownership of the client (Guest or Owner)"));
			}
		}

		private void ShowPermissions(UserArgumentValues args)
		{
			// Each filter given replaces this sequence with a narrower one. Absent switches leave
			// it unchanged, so a bare 'SHOW' prints everything.
			IEnumerable<Permission> permissions = permissionsManager.Permissions;
			string applies, target;

			if (args.GetValueForArgument("appliesTo", out applies))
			{
				// The client is resolved through the NetTable from the raw string, with
				// FullyMasked as the fallback. The target, by contrast, goes through the
				// DomainsManager.
				Address client = CoreComponentsImporter.NetTableProvider.NetTable.Resolve(applies, Address.FullyMasked);

				if (client.IsFullyMasked)
				{
					Console.WriteLine(" Unable to resolve domain '" + applies + "'");
					return;
				}

				permissions = permissions.ApplyingTo(client);
			}

			if (args.GetValueForArgument("target", out target))
			{
				// An ArgumentException from building or resolving the DomainName is treated the
				// same way as an unresolved name.
				try
				{
					Address resource = domainsManager.Resolve(new DomainName(target));
					if (resource.IsFullyMasked)
					{
						Console.WriteLine(" Unable to resolve domain '" + target + "'");
						return;
					}
					// Keeps permissions whose targets lie within the resolved domain, not only
					// those that match it exactly.
					permissions = permissions.TargetingDomainsWithin(resource);
				}
				catch (ArgumentException)
				{
					Console.WriteLine(" Unable to resolve domain '" + target + "'");
					return;
				}
			}

			// A false return means the switch is absent and no filter is applied. A value that
			// fails to parse throws, and the exception is reported as an invalid priority.
			try
			{
				Priority level;

				if (args.GetEnumValueForArgument<Priority>("priority", out level))
					permissions = permissions.WithPriority(level);
			}
			catch
			{
				Console.WriteLine(" Invalid priority");
				return;
			}

			// The ownership level follows the same pattern: absent means no filter, and a thrown
			// parse error stops the command.
			try
			{
				OwnerLevel level;
				
				if (args.GetEnumValueForArgument<OwnerLevel>("level", out level))
					permissions = permissions.WithOwnerLevel(level);
			}
			catch
			{
				Console.WriteLine(" Invalid ownership level");
				return;
			}

			// Each line is indented with a single space, matching the error messages above.
			foreach (Permission permission in permissions)
				Console.WriteLine(" " + permission.ToDecoratedString(DecoratedStringFlags.None));
		}
	}
}
