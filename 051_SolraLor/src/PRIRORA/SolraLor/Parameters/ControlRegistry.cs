using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.SolraLor.Parameters
{
	// Thread-safe user control register.
	// Any instance of this class has individual ideas about which controllers control which controlled objects.
	// This is used to indicate to the controlled objects which controlled objects the current instance considers to be in
	// front lock, and which not.
	// In all likelihood, only one instance of this class per LCA is needed.
	public class ControlRegistry
	{
		public ControlRegistry()
		{
			// The local host id is read once at construction time. Later, a controller counts as
			// local when its host id matches.
			localHostId = Singleton<LocalHostProviderManager>.Instance.LocalHostProvider.LocalHost.Address.HostID;
		}

		// Registers a controller so that it controls the specified element.
		// isFirstLocalController indicates whether this call resulted in the element being controlled or actively locked
		// by a controller on this LCA for the first time.
		// returns true if this resulted in a change to the register.
		// Note that multiple controllers may control the same element at the same time.
		public bool RegisterControl(Address controller, Address element, out bool isFirstLocalController)
		{
			var isControllerLocal = IsLocal(controller);
			using (registerLock.Write())
			{
				var controllerElements = elementsByController.TryGetValueOrDefault(controller);
				if (controllerElements == null)
					(elementsByController)[controller] = new HashSet<Address> {element};
				else
					controllerElements.Add(element);

				var elementControllers = controllersByElement.TryGetValueOrDefault(element);
				if (elementControllers == null)
				{
					isFirstLocalController = isControllerLocal;
					(controllersByElement)[element] = new HashSet<Address> {controller};
				}
				else
				{
					// The element gets its first local controller only when every controller
					// already on it is remote.
					isFirstLocalController = isControllerLocal && elementControllers.All(IsRemote);
					elementControllers.Add(controller);
				}
			}

			traceSource.TraceEvent(TraceEventType.Information, 0,
			                  "Registered controller {0} -> {1} (is first local controller: {2}).", controller, element,
			                  isFirstLocalController);
			// This always returns true, even when the link already existed.
			return true;
		}

		// De-registers a controller so that it no longer controls the specified element.
		// wasLastLocalController indicates whether this call resulted in the element no longer being controlled or
		// actively locked by a controller on this LCA.
		// returns true if this resulted in a change to the register.
		public bool DeregisterControl(Address controller, Address element, out bool wasLastLocalController)
		{
			var isControllerLocal = IsLocal(controller);

			// The out value must be assigned on every path, including the early returns below.
			wasLastLocalController = false;
			using (registerLock.Write())
			{
				var controllerElements = elementsByController.TryGetValueOrDefault(controller);
				if (controllerElements == null)
				{
					traceSource.TraceEvent(TraceEventType.Warning, 0,
					                  "No record of controller {0}; nothing to de-register.", controller);
					return false;
				}
				if (!controllerElements.Remove(element))
				{
					traceSource.TraceEvent(TraceEventType.Warning, 0,
					                  "Controller {0} does not control {1}; nothing to de-register.", controller, element);
					return false;
				}
				// Entries whose sets become empty are deleted, so a missing key means no links at
				// all.
				if (controllerElements.Count == 0)
					elementsByController.Remove(controller);

				var elementControllers = controllersByElement.TryGetValueOrDefault(element);
				// This assumes the two maps agree, since the reverse entry must exist once the
				// forward link was found.
				elementControllers.Remove(controller);
				if (elementControllers.Count == 0)
				{
					wasLastLocalController = isControllerLocal;
					controllersByElement.Remove(element);
				}
				else
					wasLastLocalController = isControllerLocal && elementControllers.All(IsNotLocal);
			}

			traceSource.TraceEvent(TraceEventType.Information, 0,
			                  "De-registered controller {0} -> element {1} (was last local controller: {2}).", controller,
			                  element, wasLastLocalController);
			return true;
		}

		private bool IsLocal(Address address)
		{
			return address.HostID == localHostId;
		}

		private bool IsRemote(Address address)
		{
			return !IsLocal(address);
		}

		private bool IsNotLocal(Address address)
		{
			return !IsLocal(address);
		}

		private readonly HostID localHostId;

		private static readonly TraceSource traceSource =
			new SeverityTraceSource("SolraLor.Parameters.ControlRegistry");

		/// <summary>
		/// These maps are static, so every instance shares one register despite the per-instance
		/// host id.
		/// </summary>
		private static readonly Dictionary<Address, HashSet<Address>> elementsByController =
			new Dictionary<Address, HashSet<Address>>();

		private static readonly Dictionary<Address, HashSet<Address>> controllersByElement =
			new Dictionary<Address, HashSet<Address>>();

		private static readonly System.Threading.ReaderWriterLockSlim
			registerLock =
				new System.Threading.ReaderWriterLockSlim();
	}
}
