/*
 * Registers console commands that add, remove and list I/O Net permissions held by a
 * PermissionsManager, using a DomainsManager to turn user-typed names or addresses into addresses.
 * ProcessFactory builds one handler per command, passes each the same two managers and adds its
 * command to the "Permission" group. Each handler reads its named arguments, resolves them and
 * treats a fully masked address as a name that could not be resolved. Failures are printed to the
 * console and end the command early rather than being passed to the caller.
 */
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Permissions;
using PRIRORA.CmdInterp;
using System;

namespace SolraLor
{
  internal class ProcessFactory
  {
    private readonly CmdLevel m_cmdGroup = new CmdLevel("Permission", "Add, remove and interrogate I/O Net permissions");
    internal ProcessFactory(DomainsManager domains,
      PermissionsManager perms)
    {
      // CmdSet builds a new Cmd object on every read, so each handler's getter is read once here
      // and that instance is the one added to the group.
      var add = new AspectInvoker(domains, perms);
      Cmd.AddCmd(add.CmdSet);

      var remove = new ComponentProvider(domains, perms);
      Cmd.AddCmd(remove.CmdSet);

      var show = new PageScope(domains, perms);
      Cmd.AddCmd(show.CmdSet);
    }

    internal CmdLevel Cmd => m_cmdGroup;
  }

  internal sealed class AspectInvoker
  {
    private readonly DomainsManager m_domains;
    private readonly PermissionsManager m_perms;
    internal AspectInvoker(DomainsManager domains, PermissionsManager perms)
    {
      m_domains = domains;
      m_perms = perms;
    }

    internal CmdBase CmdSet
    {
      get
      {
        // The four mandatory arguments come first and "control" last, so a user can leave control
        // off and get the default chosen in Add.
        return new Cmd("ADD", "Add a permission to the database.",
          Add,
          new Argument[] { 
            new MandatoryArgument("appliesTo", 
            "Domain to which the permission applies {0}", "(numerical Host ID OR a name string)"),
            new MandatoryArgument("target", 
            "Domain targeted by the permission {0}", "(dot-separated, numerical address OR domain name)"),
            new MandatoryArgument("priority",
            "Priority of the client with respect to other clients ('interruptible', 'overriding' or 'exclusive')"),
            new MandatoryArgument("level",
            "Level of ownership of the client ('guest' or 'owner')"),
            new OptionalArgument("control", 
            "Level of control that client has ('listener' or 'controller'")
          });
      }
    }

    /// <summary>
    /// Works through the arguments in declared order and stops at the first one that fails, so
    /// nothing is registered unless client, target, priority and level are all valid.
    /// </summary>
    private void Add(UserArgumentValues args)
    {
      try
      {
        string clientArg;
        args.GetValueForArgument("appliesTo", out clientArg);
        // A fully masked result marks a name the domains manager could not resolve; it must not be
        // stored as a real client address.
        var client = m_domains.Resolve(new DomainName(clientArg));
        if (client.IsFullyMasked)
        {
          Console.WriteLine("Unable to resolve domain '" + clientArg + "'");
          return;
        }

        string target;
        args.GetValueForArgument("target", out target);
        var targetAddress = m_domains.Resolve(new DomainName(target));
        if (targetAddress.IsFullyMasked)
        {
          Console.WriteLine("Unable to resolve target '" + target + "'");
          return;
        }
        Priority priority;
        // A false return covers a value that does not parse as a Priority; the command stops here
        // and registers nothing.
        if (!args.GetEnumValueForArgument("priority", out priority))
        {
          Console.WriteLine("Invalid priority");
          return;
        }

        OwnerLevel level;
        if (!args.GetEnumValueForArgument("level", out level))
        {
          Console.WriteLine("Invalid ownership level");
          return;
        }
        
        ControlLevel scope;
        // When GetEnumValueForArgument returns false, the scope becomes Listener; for example "ADD
        // hostA siteB exclusive guest" registers an exclusive guest listener.
        if (!args.GetEnumValueForArgument("control", out scope))
        {
          scope = ControlLevel.Listener;  // default
        }


        var perm = new Permission(client, targetAddress, level, priority, scope);
        // Register reports its outcome as a Result; any value other than Success is printed by
        // name so the user sees why registration failed.
        var res = m_perms.Register(perm);

        if (res == Result.Success)
        {
          Console.WriteLine("Registered permission OK");
        }
        else
        {
          Console.WriteLine("Failed to register permission: {0}", res);
        }

      }
      catch (Exception ex)
      {
        // Exceptions thrown by argument lookup, domain construction, resolution or registration
        // all end here, and only their message is shown.
        Console.WriteLine("Encountered an error adding permission: " + ex.Message);
      }
    }
  }

  internal sealed class ComponentProvider
  {
    private readonly DomainsManager m_domains;
    private readonly PermissionsManager m_perms;
    internal ComponentProvider(DomainsManager domains, PermissionsManager perms)
    {
      m_domains = domains;
      m_perms = perms;
    }

    internal CmdBase CmdSet
    {
      get
      {
        return new Cmd("REMove", "Remove a permission from the database.",
          Remove,
          new Argument[] { 
            new MandatoryArgument("appliesTo",
              "Client to which the permission applies {0}", "(numerical Host ID OR a name string)"),
            new MandatoryArgument("target",
              "Domain targeted by the permission {0}", "(dot-separated, numerical address OR domain name)")
          });
      }
    }

    /// <summary>
    /// Mirrors Add: it resolves the client, stops if it is fully masked, and then removes the
    /// permission that links client and target.
    /// </summary>
    private void Remove(UserArgumentValues args)
    {
      try
      {
        string clientArg;
        args.GetValueForArgument("appliesTo", out clientArg);
        var client = m_domains.Resolve(new DomainName(clientArg));
        if (client.IsFullyMasked)
        {
          Console.WriteLine(string.Format("Unable to resolve client '{0}'", clientArg));
          return;
        }

        string target;
        args.GetValueForArgument("target", out target);
        var targetAddress = m_domains.Resolve(new DomainName(target));

        // Deregister identifies the permission to remove by the pair of client address and target
        // address.
        var res = m_perms.Deregister(client, targetAddress);
        if (res == Result.Success)
        {
          Console.WriteLine("Removed permission OK");
        }
        else
        {
          Console.WriteLine(string.Format("Failed to remove permission: {0}", res));
        }
      }
      catch (Exception ex)
      {
        Console.WriteLine("Encountered an error removing permission: " + ex.Message);
      }
    }
  }

  internal sealed class PageScope
  {
    private readonly DomainsManager m_domains;
    private readonly PermissionsManager m_perms;
    internal PageScope(DomainsManager domains, PermissionsManager perms)
    {
      m_domains = domains;
      m_perms = perms;
    }

    internal CmdBase CmdSet
    {
      get
      {
        return new Cmd("SHOW", "Show permissions.",
          Show,
          new Argument[]{
            new SwitchValueArgument('c', "appliesTo", "Domain to which permissions apply {0}", "(numerical Host ID OR a name string)"),
            new SwitchValueArgument('d', "target", "Domain targeted by the permissions {0}", "(dot-separated, numerical address OR domain name)"),
            new SwitchValueArgument('p', "priority", "Priority of the client with respect to other clients (Interruptible, Overriding or Exclusive)"),
            new SwitchValueArgument('l', "level", "Level of ownership of the client (Guest or Owner)"),
          });
      }
    }
    /// <summary>
    /// Starts from every registered permission and narrows the set once for each switch the user
    /// supplied, so filters combine; with no switches, every permission is printed.
    /// </summary>
    private void Show(UserArgumentValues args)
    {
      var eligibles = m_perms.Permissions;
      string clientArg;
      if (args.GetValueForArgument("appliesTo", out clientArg))
      {
        // The client is resolved through the net table with FullyMasked as the fallback, so an
        // unknown name comes back fully masked and is reported, not filtered on.
        Address client = CoreComponentsImporter.NetTableProvider.NetTable.Resolve(clientArg, Address.FullyMasked);
        if (client.IsFullyMasked)
        {
          Console.WriteLine(" Unable to resolve domain '" + clientArg + "'");
          return;
        }
        eligibles = eligibles.ApplyingTo(client);
      }

      string target;
      if (args.GetValueForArgument("target", out target))
      {
        try
        {
          // An ArgumentException from building or resolving the domain name is reported the same
          // way as an unresolved name, and the listing stops.
          var targetAddress = m_domains.Resolve(new DomainName(target));
          if (targetAddress.IsFullyMasked)
          {
            Console.WriteLine(" Unable to resolve domain '" + target + "'");
            return;
          }
          eligibles = eligibles.TargetingDomainsWithin(targetAddress);
        }
        catch (ArgumentException)
        {
          Console.WriteLine(" Unable to resolve domain '" + target + "'");
          return;
        }
      }

      try
      {
        Priority priority;
        // A false return leaves the set unfiltered; an exception from parsing or filtering is
        // reported as an invalid priority and nothing is listed.
        if (args.GetEnumValueForArgument("priority", out priority))
          eligibles = eligibles.WithPriority(priority);
      }
      catch
      {
        Console.WriteLine(" Invalid priority");
        return;
      }

      try
      {
        OwnerLevel level;
        // Same pattern as priority: a false return applies no level filter, and an exception is
        // reported as an invalid ownership level.
        if (args.GetEnumValueForArgument("level", out level))
          eligibles = eligibles.WithOwnerLevel(level);
      }
      catch
      {
        Console.WriteLine(" Invalid ownership level");
        return;
      }

      // Each remaining permission is printed on its own line, indented by one space, in the order
      // the filtered collection returns.
      foreach (var conn in eligibles)
      {
        Console.WriteLine(" " + conn.ToDecoratedString(NetManager.Instance));
      }
    }
  }
}
