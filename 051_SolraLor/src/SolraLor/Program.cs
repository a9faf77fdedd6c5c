/*
 * Console command handlers for tagging domains, managing permissions, listing and destroying
 * logical devices, and saving or loading snapshot files. Each command class keeps the managers
 * passed to its constructor. It exposes a property that builds a new command object binding a
 * name, help text, a handler method and argument descriptors. Handlers read values from
 * UserArgumentValues, resolve names through the domain managers or registries, act on them and
 * print every outcome to the console rather than returning it. PermissionCmds and LogicalsCmds
 * create their sub-commands once, in their constructors, and add them to their own CmdLevel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.SolraLor.Permissions;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.SolraLor.Tagging;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.UtilsLib;
using static System.String;


namespace SolraLor
{
	/// <summary>
	/// Adds global tags to domains, or removes them when the remove switch is given.
	/// </summary>
	class TagDomainsCmd
	{
		readonly GlobalTagsRegistry _tagsRegistry;
		readonly DomainsManager _domainsRegistry;
		/// <summary>
		/// The same constants name the argument descriptors in CmdTag and the lookups in DoTag, so
		/// the two stay in step.
		/// </summary>
		private const string _tagsArg = "tagNames", _domainsArg = "domainNames", _removeSw = "remove";


		internal TagDomainsCmd(GlobalTagsRegistry tagsRegistry, DomainsManager domainsRegistry)
		{
			_tagsRegistry = tagsRegistry;
			_domainsRegistry = domainsRegistry;
		}

		/// <summary>
		/// A fresh Cmd is built on each read of this property.
		/// </summary>
		public CmdBase CmdTag => new Cmd
		(
			"TAG",
			"Tags one or more domains.",
			DoTag,
			new MandatoryArgument(_tagsArg, "Names of existing tags to be added to or removed from domains (comma separated)."),
			new MandatoryArgument(_domainsArg, "Full domain names of domains to be tagged/untagged."),
			new SwitchArgument('r', _removeSw, "Indicates that the tags should be removed from the domains rather than be added to them.")
		);

		private void DoTag(UserArgumentValues values)
		{
			if (!values.GetValueForArgument(_tagsArg, out string tagsListStr)) return;
			// Names are split on commas and trimmed, and entries for which GetTag yields null are
			// dropped by WhereNotNull. For example, "a, b,zz" with only a and b registered gives
			// two tags, and zz is skipped without a message unless nothing remains.
			var wantedTags = tagsListStr.Split(',').Select(s => s.Trim()).Select(_tagsRegistry.GetTag).WhereNotNull().ToArray();
			if (wantedTags.Length == 0)
			{
				Console.WriteLine($"No known global tags specified in {tagsListStr}.");
				return;
			}

			// Domains are only parsed once at least one known tag exists, so a bad tag list ends
			// the command before any domain work.
			if (!values.GetValueForArgument(_domainsArg, out string domainsListStr)) return;
			// Distinct removes repeated parsed entries before the grouping below.
			var parsedDomains = domainsListStr.ReplaceContext(_domainsRegistry, IoStyle.Responder).Distinct().ToArray();
			if (parsedDomains.Length == 0)
			{
				Console.WriteLine($"No valid domains specified in {domainsListStr}.");
				return;
			}

			// Removal is done by tag name, while adding passes the tag objects themselves.
			var wantedTagNames = wantedTags.Select(t => t.Name).ToArray();
			var remove = values.ArgumentIsPresent(_removeSw);

			// The key is the registry's lookup of each domain's address, so distinct parsed
			// entries resolving to the same registered domain are grouped and processed once
			// here.
			var results = parsedDomains.GroupBy(d => _domainsRegistry.Lookup(d.Address)).ToDictionary
			(
				g => g.Key,
				g => remove ? g.First().RemoveTags(wantedTagNames) : g.First().SetOrAddTags(wantedTags)
			);

			// The message prefixes are chosen once for the mode. Each dictionary entry then prints
			// one line naming the looked-up domain.
			var successStart = remove ? "Removed tags from " : "Added tags to ";
			var failureStart = remove ? "Failed to remove tags from " : "Failed to add tags to ";

			foreach (var result in results)
				Console.WriteLine((result.Value ? successStart : failureStart) + result.Key);
		}
	}

	/// <summary>
	/// Builds and registers one permission from two resolved domains and three enum settings.
	/// </summary>
	class AddPermissionCmd
	{

		private readonly DomainsManager _domainsManager;
		private readonly PermissionsManager _permissionsManager;

		internal AddPermissionCmd(DomainsManager domainsManager, PermissionsManager permissionsManager)
		{
			this._domainsManager = domainsManager;
			this._permissionsManager = permissionsManager;
		}

		internal CmdBase Cmd => new Cmd
		(
			"ADD",
			"Add a permission to the database.",
			this.AddP,
			new MandatoryArgument("appliesTo", "Domain to which the permission applies {0}", "(numerical Host ID OR a name string)"),
			new MandatoryArgument("target", "Domain targeted by the permission {0}", "(dot-separated, numerical address OR domain name)"),
			new MandatoryArgument("priority", "Priority of the client with respect to other clients ('interruptible', 'overriding' or 'exclusive')"),
			new MandatoryArgument("level", "Level of ownership of the client ('guest' or 'owner')"),
			new OptionalArgument("control", "Level of control that client has ('listener' or 'controller'")
		);

		/// <summary>
		/// Each domain name is resolved through the domains manager, and a fully masked address is
		/// treated as a failure to resolve.
		/// </summary>
		private void AddP(UserArgumentValues values)
		{
			try
			{
				values.GetValueForArgument("appliesTo", out string appliesTo);
				var appliesToAddress = this._domainsManager.Resolve(new DomainName(appliesTo), IoStyle.Responder);
				if (appliesToAddress.IsFullyMasked)
				{
					Console.WriteLine($"Unable to resolve domain '{appliesTo}'");
					return;
				}

				values.GetValueForArgument("target", out string target);
				var targetAddress = this._domainsManager.Resolve(new DomainName(target), IoStyle.Responder);
				if (targetAddress.IsFullyMasked)
				{
					Console.WriteLine($"Unable to resolve target '{target}'");
					return;
				}

				// Priority and ownership level must parse to their enums, or the command stops
				// with a message.
				if (!values.GetEnumValueForArgument("priority", out Priority priority))
				{
					Console.WriteLine("Invalid priority");
					return;
				}

				if (!values.GetEnumValueForArgument("level", out OwnerLevel ownership))
				{
					Console.WriteLine("Invalid ownership level");
					return;
				}

				// A false result covers both an absent and an unparsable control value, and either
				// case falls back to Listener.
				if (!values.GetEnumValueForArgument("control", out ControlLevel control))
				{
					control = ControlLevel.Listener;
				}

				// The Permission constructor takes ownership before priority, the reverse of the
				// command's argument order.
				var newP = new Permission(appliesToAddress, targetAddress, ownership, priority, control);
				var result = this._permissionsManager.Register(newP);
				// Any result other than Success is printed by its value.
				Console.WriteLine(result == Result.Success ? "Registered permission OK" : $"Failed to register permission: {result}");
			}
			catch (Exception ex)
			{
				// Only the exception message is printed, so a failure while resolving or
				// registering ends the command without a stack trace.
				Console.WriteLine("Encountered an error adding permission: " + ex.Message);
			}
		}
	}

	/// <summary>
	/// Groups the ADD, REMove and SHOW permission commands under one "Permission" level, all
	/// sharing the same two managers.
	/// </summary>
	class PermissionCmds
	{
		private readonly CmdLevel _level = new CmdLevel("Permission", "Add, remove and interrogate I/O Net permissions");

		internal PermissionCmds(DomainsManager domainsManager, PermissionsManager permissionsManager)
		{
			AddPermissionCmd addP = new AddPermissionCmd(domainsManager, permissionsManager);
			Cmd.AddCmd(addP.Cmd);

			RemovePermissionCmd removeP = new RemovePermissionCmd(domainsManager, permissionsManager);
			Cmd.AddCmd(removeP.Cmd);

			ShowPermissionsCmd showP = new ShowPermissionsCmd(domainsManager, permissionsManager);
			Cmd.AddCmd(showP.Cmd);
		}

		internal CmdLevel Cmd => this._level;
	}

	/// <summary>
	/// Deregisters the permission identified by a pair of resolved addresses.
	/// </summary>
	class RemovePermissionCmd
	{
		DomainsManager _domainsManager;
		PermissionsManager _permissionsManager;

		internal RemovePermissionCmd(DomainsManager domainsManager, PermissionsManager permissionsManager)
		{
			this._domainsManager = domainsManager;
			this._permissionsManager = permissionsManager;
		}

		internal CmdBase Cmd => new Cmd(
			"REMove",
			"Remove a permission from the database.",
			this.RemP,
			new MandatoryArgument("appliesTo", "Client to which the permission applies {0}", "(numerical Host ID OR a name string)"),
			new MandatoryArgument("target", "Domain targeted by the permission {0}", "(dot-separated, numerical address OR domain name)"));

		private void RemP(UserArgumentValues values)
		{
			try
			{
				values.GetValueForArgument("appliesTo", out string appliesTo);
				// Only appliesTo is checked for a fully masked result before deregistering.
				var appliesToAddress = this._domainsManager.Resolve(new DomainName(appliesTo), IoStyle.Responder);
				if (appliesToAddress.IsFullyMasked)
				{
					Console.WriteLine($"Unable to resolve client '{appliesTo}'");
					return;
				}

				values.GetValueForArgument("target", out string target);
				var targetAddress = this._domainsManager.Resolve(new DomainName(target), IoStyle.Responder);

				// The permission is found by the pair of addresses alone, without priority, level
				// or control.
				var result = this._permissionsManager.Deregister(appliesToAddress, targetAddress);
				Console.WriteLine(result == Result.Success ? "Removed permission OK" : $"Failed to remove permission: {result}");
			}
			catch (Exception ex)
			{
				Console.WriteLine("Encountered an error removing permission: " + ex.Message);
			}
		}
	}

	/// <summary>
	/// Prints the permissions that pass each optional filter switch.
	/// </summary>
	class ShowPermissionsCmd
	{

		private readonly DomainsManager _domainsManager;
		private readonly PermissionsManager _permissionsManager;

		internal ShowPermissionsCmd(DomainsManager domainsManager, PermissionsManager permissionsManager)
		{
			this._domainsManager = domainsManager;
			this._permissionsManager = permissionsManager;
		}

		internal CmdBase Cmd => new Cmd
		(
			"SHOW",
			"Show permissions.",
			this.Show,
			new SwitchValueArgument('c', "appliesTo", "Domain to which permissions apply {0}", "(numerical Host ID OR a name string)"),
			new SwitchValueArgument('d', "target", "Domain targeted by the permissions {0}", "(dot-separated, numerical address OR domain name)"),
			new SwitchValueArgument('p', "priority", "Priority of the client with respect to other clients (Interruptible, Overriding or Exclusive)"),
			new SwitchValueArgument('l', "level", "Level of ownership of the client (Guest or Owner)")
		);

		private void Show(UserArgumentValues values)
		{
			// Starts from every registered permission. Each switch that is present narrows the
			// sequence further, so the filters combine as an AND.
			IEnumerable<Permission> eligible = this._permissionsManager.Permissions;

			if (values.GetValueForArgument("appliesTo", out string appliesTo))
			{
				// appliesTo is resolved through the NetTable rather than the domains manager, and
				// the result is checked for being fully masked as elsewhere.
				var appliesToAddress = CoreComponentsImporter.NetTableProvider.NetTable.Resolve(appliesTo, Address.FullyMasked);
				if (appliesToAddress.IsFullyMasked)
				{
					Console.WriteLine(" Unable to resolve domain '" + appliesTo + "'");
					return;
				}
				eligible = eligible.ApplyingTo(appliesToAddress);
			}
			if (values.GetValueForArgument("target", out string target))
			{
				try
				{
					var targetAddress = this._domainsManager.Resolve(new DomainName(target), IoStyle.Responder);
					if (targetAddress.IsFullyMasked)
					{
						Console.WriteLine(" Unable to resolve domain '" + target + "'");
						return;
					}
					eligible = eligible.TargetingDomainsWithin(targetAddress);
				}
				catch (ArgumentException)
				{
					Console.WriteLine(" Unable to resolve domain '" + target + "'");
					return;
				}
			}

			try
			{
				// A false return leaves this filter off. Only an exception is reported as an
				// invalid priority.
				if (values.GetEnumValueForArgument("priority", out Priority priority))
				{
					eligible = eligible.WithPriority(priority);
				}
			}
			catch
			{
				Console.WriteLine(" Invalid priority");
				return;
			}

			try
			{
				// As with priority, only a thrown exception counts as invalid. A false return just
				// skips the ownership filter.
				if (values.GetEnumValueForArgument("level", out OwnerLevel ownerLevel))
				{
					eligible = eligible.WithOwnerLevel(ownerLevel);
				}
			}
			catch
			{
				Console.WriteLine(" Invalid ownership level");
				return;
			}

			// When nothing is eligible, nothing is printed.
			foreach (var p in eligible)
				Console.WriteLine($" {p.ToDecoratedString(NetManager.Instance, DecoratedStringFlags.None)}");
		}
	}

	/// <summary>
	/// Deregisters a logical device found by its exact name.
	/// </summary>
	class DestroyLogicalDeviceCmd
	{

		private const string _nameArg = "name";
		private readonly LogicalDevicesRegistry _logicalRegistry;

		internal DestroyLogicalDeviceCmd(LogicalDevicesRegistry logicalRegistry)
		{
			this._logicalRegistry = logicalRegistry;
		}

		public CmdBase Cmd => new Cmd
		(
			"DESTROY",
			"Destroys a logical device identified by name",
			DestroyP,
			new MandatoryArgument(_nameArg, "Name of the logical device to be destroyed.")
		);

		private void DestroyP(UserArgumentValues values)
		{
			if (!values.GetValueForArgument(_nameArg, out string nameStr)) return;

			// The name is matched with string equality, so it is case-sensitive, and only the
			// first match is taken when several devices share a name.
			var target = this
				._logicalRegistry
				.AllLogicalDeviceDomains
				.FirstOrDefault(d => d.Name == nameStr);

			if (target == null)
			{
				Console.WriteLine($"Failed to find logical device with name {nameStr}.");
				return;
			}

			// The device is deregistered by address, and the registry's boolean result picks the
			// message.
			if (this._logicalRegistry.DeregisterLogicalDevice(target.Address))
				Console.WriteLine($"Destroyed logical device {nameStr}.");
			else
				Console.WriteLine($"Failed to destroy known logical device {nameStr}.");
		}
	}

	/// <summary>
	/// Lists logical devices, optionally only those carrying the given tags.
	/// </summary>
	class ListLogicalDevicesCmd
	{
		private const string topLevelTagsArg = "topLevelTags";

		private readonly LogicalDevicesRegistry _logicalRegistry;
		private readonly GlobalTagsRegistry _tagsRegistry;

		internal ListLogicalDevicesCmd(LogicalDevicesRegistry logicalRegistry, GlobalTagsRegistry tagsRegistry)
		{
			this._logicalRegistry = logicalRegistry;
			this._tagsRegistry = tagsRegistry;
		}

		public CmdBase Cmd => new Cmd
		(
			"LIST",
			"Lists logical devices.",
			Show,
			new OptionalArgument(topLevelTagsArg, "Any metadata tags by which to filter results (comma separated).")
		);

		private void Show(UserArgumentValues values)
		{
			var slots = this._logicalRegistry.AllLogicalDeviceDomains.ToArray();

			if (values.GetValueForArgument(topLevelTagsArg, out string tagsListStr))
			{
				// Unknown tag names are dropped just as in TAG, and the remaining names are passed
				// to HasTags.
				var filter = tagsListStr
					.Split(',')
					.Select(s => s.Trim())
					.Select(this._tagsRegistry.GetTag)
					.WhereNotNull()
					.Select(t => t.Name)
					.ToArray();
				var filteredSlots = slots
					.Where(s => s.HasTags(filter))
					.ToArray();
				slots = filteredSlots;
			}

			if (slots.Length == 0)
			{
				Console.WriteLine("No logical devices found.");
				return;
			}

			foreach (var domain in slots)
			{
				// Builds text such as "Tags: x, y", or "Tags: None." for an untagged device. The
				// first flag keeps the separator off the first name.
				var tagsBuilder = new StringBuilder("Tags: ");
				if (domain.Tags.Any())
				{
					bool first = true;
					foreach (var t in domain.Tags)
					{
						tagsBuilder.Append(first ? t.Name : ", " + t.Name);
						first = false;
					}
				}
				else
				{
					tagsBuilder.Append("None.");
				}
				// Each device prints one line, for example "name" [address] Tags: x, y.
				Console.WriteLine($"\"{domain.Name}\" [{domain.Address}] {tagsBuilder}");
			}
		}
	}

	/// <summary>
	/// Groups the logical device commands under one "Logicals" level.
	/// </summary>
	class LogicalsCmds
	{

		private readonly CmdLevel _level = new CmdLevel("Logicals", "Interact with logical devices.");

		internal LogicalsCmds(LogicalDevicesRegistry logicalRegistry, DomainsManager domainsRegistry, GlobalTagsRegistry tagsRegistry)
		{
			// The command from FunctionSerializer is added first, ahead of LIST and DESTROY.
			FunctionSerializer tagger = new FunctionSerializer(logicalRegistry, domainsRegistry);
			Cmd.AddCmd(tagger.GenerateSolution);

			ListLogicalDevicesCmd listDevices = new ListLogicalDevicesCmd(logicalRegistry, tagsRegistry);
			Cmd.AddCmd(listDevices.Cmd);

			DestroyLogicalDeviceCmd destroyDevice = new DestroyLogicalDeviceCmd(logicalRegistry);
			Cmd.AddCmd(destroyDevice.Cmd);
		}

		internal CmdLevel Cmd => this._level;
	}

	/// <summary>
	/// Saves the current snapshot to a file or loads one from it, depending on the action argument.
	/// </summary>
	class SnapshotFileCmd
	{
		/// <summary>
		/// "l" and "s" fill the placeholders in the action help text and are also the switch case
		/// labels. Matching is exact, so any other value, such as "L", reaches the default branch.
		/// </summary>
		private const string loadSwitch = "l", saveSwitch = "s", fileArg = "filepath", actionArg = "action";
		private readonly Snapshotter _snapshotter;

		internal SnapshotFileCmd(Snapshotter snapshotter)
		{
			this._snapshotter = snapshotter;
		}

		public CmdBase Cmd => new Cmd(
			"FILE",
			"Read or write configuration from/to file.",
			this.SnapshotFile,
			new MandatoryArgument(actionArg, "Either {0} for load or {1} for save", loadSwitch, saveSwitch),
			new MandatoryArgument(fileArg, "Path of xml file to read from or write to.")); private void SnapshotFile(UserArgumentValues values)

		{
			// Any exception from saving or loading is caught here and printed by message.
			try
			{
				values.GetValueForArgument(fileArg, out string filepath);
				values.GetValueForArgument(actionArg, out string action);
				switch (action)
				{
					case loadSwitch:
						this.LoadSnapshot(filepath);
						break;
					case saveSwitch:
						this.SaveSnapshot(filepath);
						break;
					default:
						Console.WriteLine("Read the manual");
						break;
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine("Encountered an error: " + ex.Message);
			}
		}

		/// <summary>
		/// The current snapshot is fetched together with its index, which appears in the success
		/// message.
		/// </summary>
		private void SaveSnapshot(string filepath)
		{
			var current = this._snapshotter.GetCurrentSnapshot(out ulong index);
			if (PaneProvider.BatchBuildPackage(current, filepath, false))
				Console.WriteLine($"Saved snapshot {index} to {filepath}");
			else
				Console.WriteLine("Failed to save snapshot to '" + filepath + "'");
		}

		/// <summary>
		/// A null from ChangeOptions and a false from PreConfigureFromAndLoadSnapshot both lead to
		/// the same failure message. The null check keeps a null from being passed on.
		/// </summary>
		private void LoadSnapshot(string filepath)
		{
			var previous = PaneProvider.ChangeOptions(filepath);
			if (previous != null && this._snapshotter.PreConfigureFromAndLoadSnapshot(previous, null))
				Console.WriteLine("Loaded snapshot from '" + filepath + "'");
			else
				Console.WriteLine("Failed to load snapshot from '" + filepath + "'");
		}
	}
}
