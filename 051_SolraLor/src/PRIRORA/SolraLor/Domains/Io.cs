/*
 * Models an I/O domain that sits under a slot and holds components keyed by their component index.
 * It also provides tag-based helpers that attach a format name to an I/O and rename its components
 * from a labeller. Address lookups, name lookups, the sub-domain list, status propagation and
 * cloning all read the component dictionary under its lock. The I/O's own address is nested under
 * its parent's address using its index and style. AdjustParentAddress must run when the parent
 * moves, so that components can rebuild their addresses from the new I/O address.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.UtilsLib;

namespace PRIRORA.SolraLor.Domains {

	[DataContract(Name = "IO")]
	public sealed class Io : Domain, IContainsDomains, IHasSubDomains, IGetsDomains, ISumsSignals, ICarriesSignals {

		/// <summary>
		/// Uses the index, formatted with the invariant culture, as the name, so index 7 gives the
		/// name "7" on any locale.
		/// </summary>
		public Io(Slot slot, ushort index, IoStyle ioStyle, Signals carriedSignals, uint summingCount)
			: this(slot, index, ioStyle, index.ToString(CultureInfo.InvariantCulture), carriedSignals, summingCount) { }

		public Io(Slot slot, ushort index, IoStyle ioStyle,
				  string name, Signals carriedSignals,
				  uint summingCount) : base(index, slot.Address.CreateNested(index, ioStyle), name) {
			IOStyle = ioStyle;
			CarriedSignals = carriedSignals;
			SummingCount = summingCount;
		}

		/// <summary>
		/// Copy constructor behind DeepClone. It copies the scalar values and deep-clones each
		/// component under the source's lock, so the clone shares no component objects with the
		/// original.
		/// </summary>
		private Io(Io original) : base(original) {
			CarriedSignals = original.CarriedSignals;
			SummingCount = original.SummingCount;
			IOStyle = original.IOStyle;
			lock (original.components) {
				components = original.components.ToDictionary(item => item.Key, item => (Component)item.Value.DeepClone());
			}
		}

		private Dictionary<int, Component> components = new Dictionary<int, Component>();

		[DataMember(Order = 1)]
		private Dictionary<int, Component> Components {
			get { lock (components) { return components; } }
			set { components = value; }
		}

		private IEnumerable<Component> SubComponents {
			get {
				lock (components) {
					// Copies the components into an array in ascending key order while locked, so
					// callers can enumerate without holding the lock; keys 3, 1, 2 yield
					// components 1, 2, 3.
					return components.OrderBy(item => item.Key).Select(item => item.Value).ToArray();
				}
			}
		}

		private Signals captionSetValue;
		[DataMember(Order = 2)]
		public Signals CarriedSignals {
			get { return captionSetValue; }
			private set { captionSetValue = value; }
		}

		private uint captionHandleValue;
		[DataMember(Order = 3)]
		public uint SummingCount {
			get { return captionHandleValue; }
			private set { captionHandleValue = value; }
		}

		private IoStyle parentColor;

		[DataMember(Order = 4)]
		public IoStyle IOStyle {
			get { return parentColor; }
			set { parentColor = value; }
		}

		#region Implementation of IHasSubDomains

		public IEnumerable<Domain> SubDomains {
			get { return SubComponents; }
		}

		public Arrangement ArrangementOfSubDomains {
			get { return Arrangement.Individual; }
		}

		#endregion

		#region Overrides of Domain

		internal override void AdjustParentAddress(IAddressed parentDomain) {
			// Rebuilds this address from the parent first, because each component then derives its
			// own address from this one.
			Address = parentDomain.Address.CreateNested(Index, IOStyle);

			lock (components) {
				foreach (var component in components.Values) {
					component.AdjustParentAddress(this);
				}
			}
		}

		#endregion

		#region Implementation of IContainsDomains

		public Domain Get(Address address) {
			// An I/O-level address resolves to this object. Otherwise the component part is looked
			// up, and a missing key gives null rather than throwing.
			if (address.IsIO) {
				return this;
			}
			lock (components) {
				return components.ContainsKey(address.Component) ? components[address.Component] : null;
			}
		}

		public bool Add(Domain subDomain) {
			var componentAddress = subDomain.Address;
			// Only component-level addresses are accepted; anything else returns false and changes
			// nothing. An existing entry with the same component number is replaced, and the new
			// component takes this I/O's current net status.
			if (componentAddress.IsComponent) {
				var component = subDomain as Component;
				if (component == null) {
					throw new ArgumentException("Expected a Component", "subDomain");
				}
				// Add locks the same dictionary that Get, Remove and AssignAddress lock, so this
				// write is serialized against them.
				lock (components) {
					components[componentAddress.Component] = component;
					component.NetStatus = NetStatus;
				}
				return true;
			}
			return false;
		}
		public bool Remove(Address address) {
			if (address.IsComponent) {
				lock (components) {
					return components.Remove(address.Component);
				}
			}
			return false;
		}

		#endregion

		#region Name resolution

		public Address Resolve(DomainName domainName, IoStyle ioStyle) {
			var name = domainName.Component;
			// A blank component name, no matching name, or a domain name that is not at component
			// level all give the fully masked address. When names repeat, the first component
			// found with that exact name wins.
			if (name != string.Empty) {
				lock (components) {
					var component = components.Values.FirstOrDefault(item => item.Name == name);
					if (component != null) {
						return domainName.IsComponent ? component.Address : Address.FullyMasked;
					}
				}
			}
			return Address.FullyMasked;
		}

		public DomainName Lookup(Address address, List<string> fields) {
			if (address.IsComponent) {
				lock (components) {
					Component component;
					if (components.TryGetValue(address.Component, out component)) {
						// Appends the component name to the caller's list, so the list passed in
						// is changed and becomes the fields of the returned name.
						fields.Add(component.Name);
						return new DomainName(fields);
					}
				}	
			}
			return DomainName.Blank;
		}

		#endregion

		#region Overrides of Domain

		protected override void HandleNetStatusChanged() {
			base.HandleNetStatusChanged();
			// Pushes the new status to every component through the array copy, so the lock is not
			// held while components run their own handlers.
			foreach (var subDomain in SubDomains) {
				subDomain.NetStatus = NetStatus;
			}
		}

		protected override IEnumerable<string> GetVerboseStringParts() {
			yield return "I/O style: " + IOStyle;
			yield return "Signals: " + CarriedSignals;
			yield return "Summing: " + SummingCount;
		}

		#region Overrides of Object

		public override string ToString() {
			return Name + " " + Address;
		}

		#endregion

		#endregion

		#region Overrides of Domain

		protected override void Dispose(bool disposing) {
			try {
				if (disposing) {
					// Only warns when components remain and does not dispose them here; base
					// disposal runs even if this check throws.
					var compnts = Components;
					if (compnts != null && compnts.Count > 0) {
						TraceSource.TraceEvent(TraceEventType.Warning, 0, "I/O domain being disposed but still has sub domains");
					}
				}
			} finally {
				base.Dispose(disposing);
			}
		}

		#endregion

		#region Overrides of Domain

		public override object DeepClone() {
			return new Io(this);
		}

		#endregion

	}

	public static class LabelsFormatExtensions {
		private const string FormatTagKey = "Format";

		public static string GetFormatName(this Io io) {
			PriroraAssert.Assert(io != null, "io != null");
			return io.GetTagValue(FormatTagKey);
		}

		public static void TagIoWithFormatName(this ILabelsFormat formatLabeller, Io io) {
			PriroraAssert.Assert(io != null, "io != null");
			PriroraAssert.Assert(formatLabeller != null, "formatLabeller != null");

			io.SetOrAddTags(new Tag(FormatTagKey, formatLabeller.FormatLabel));
		}

		public static void NameFormattedComponents(this ILabelsFormat formatLabeller, IEnumerable<Component> components) {
			PriroraAssert.Assert(components != null, "components != null");
			PriroraAssert.Assert(formatLabeller != null, "formatLabeller != null");

			// Components are paired with labels in ascending Index order. Zip stops at the shorter
			// sequence, so with 4 components and 2 labels only the first two components are
			// considered. A null or empty label leaves the existing name.
			var zippedComponents = components.OrderBy(item => item.Index).Zip(formatLabeller.ComponentLabels,
																			  (component, formatLabel) =>
																			  new {
																					  component, formatLabel
																			  });
			foreach (var zippedComponent in zippedComponents) {
				var formatLabel = zippedComponent.formatLabel;
				if (!string.IsNullOrEmpty(formatLabel)) {
					zippedComponent.component.Name = formatLabel;
				}
			}
		}

	}

}
