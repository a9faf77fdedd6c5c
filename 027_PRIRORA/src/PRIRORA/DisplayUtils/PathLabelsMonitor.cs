using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using System.Diagnostics;
using PRIRORA.Severity;

namespace PRIRORA.DisplayUtils
{
	public static class PathLabelsMonitor
	{

		//An event that gets raised when a path's label is changed.
		public static event EventHandler<PathSpecifierEventArgs> PathLabelChanged;
		private static readonly SeverityTraceSource trace = new SeverityTraceSource("PathLabelsMonitor", SourceLevels.Warning);

		/// <summary>
		/// One slot per regularity enum value, so this indexing assumes the enum values run from 0
		/// without gaps.
		/// </summary>
		private static readonly string[][] PathLabels = new string[Enum.GetValues(typeof(AssignerRegularity)).Length][];
		private static readonly object lockObject = new object();

		/// <summary>
		/// Monitor regularities, both standard or compact
		/// </summary>
		/// <param name="pathRegularities">Pass an IEnumerable of regularities to be monitored.</param>
		public static void MonitorRegularities(IEnumerable<AssignerRegularity> pathRegularities)
		{
			lock (lockObject)
			{
				foreach (AssignerRegularity regularity in pathRegularities)
				{
					bool isNew = false;
					int indexForRegularity = (int)regularity;
					// A slot is created once, so calling this again for the same regularity
					// attaches no duplicate listeners.
					if (null == PathLabels[indexForRegularity])
					{
						// Sized Max + 1 so a regular equal to Max is a valid index.
						PathLabels[indexForRegularity] = new string[AssignerRegularityHelper.Max(regularity) + 1];
						isNew = true;
					}

					//If this is the first instance, then we must bring in a listener object so that our label string is updated when a label change on a particular regular occurs.
					if (isNew)
					{
						foreach (int regular in AssignerRegularityHelper.AllRegulars(regularity))
						{
							//Put a control over the function.
							EventAssignerControl assignerMask = new EventAssignerControl("PathLabelMonitorControl", regularity, regular, 0);
							assignerMask.DisplayChanged += DisplayHasChanged;

							//Grab the function ID.
							FunctionId displayId = new FunctionId("PathLabel", regularity, regular, 0);

							//Locate the function and overlay the control.
							Assigner.TheAssigner.AssignById(assignerMask, displayId, AssignerFunctionLocation.All);
						}
					}
				}
			}
		}

		/// <summary>
		/// Grab a path label for a particular regularity and regular.
		/// </summary>
		/// <param name="regularity">Regularity to grab -e.g. PathRegularity.Input/PathRegularityCompact.Input.</param>
		/// <param name="regular">Regular of the path-e.g. 1.</param>
		/// <returns>The path label or null - you should handle the exception cases accordingly.</returns>
		public static string GetPathLabel(AssignerRegularity regularity, int regular)
		{
			lock (lockObject)
			{
				int indexForRegularity = (int)regularity;
				if (PathLabels[indexForRegularity] != null)
				{
					// Out-of-range regulars are traced and give null rather than throwing; an
					// unmonitored regularity also gives null.
					if (regular < 0 || regular >= PathLabels[indexForRegularity].Length)
					{
						trace.TraceEvent(TraceEventType.Error, "GetPathLabel given invalid regular {0} for regularity {1}.", regular, regularity);
						return null;
					}

					return PathLabels[indexForRegularity][regular];
				}
			}
			return null;
		}

		/// <summary>
		/// Label changed.
		/// </summary>
		/// <param name="sender">The control that has value effected.</param>
		/// <param name="e">The new display value.</param>
		private static void DisplayHasChanged(object sender, ValueEventArgs e)
		{
			string displayName;
			// Name values use the long name and text values their text; any other value type
			// stores null as the label.
			switch (e)
			{
				case NameDisplayValueEventArgs nameToChange:
					displayName = nameToChange.LongName;
					break;
				case TextValueEventArgs nameToChange:
					displayName = nameToChange.TxtValue;
					break;
				default:
					displayName = null;
					break;
			}

			AssignableControl assignableControl = (AssignableControl)sender;
			ChangeLabel(assignableControl.Regularity, assignableControl.Regular, displayName);
		}

		/// <summary>
		/// Change a path label
		/// </summary>
		/// <param name="regularity">Regularity of the path.</param>
		/// <param name="regular">Regular of the path.</param>
		/// <param name="label">Label for the path.</param>
		private static void ChangeLabel(AssignerRegularity regularity, int regular, string label)
		{
			lock (lockObject)
			{
				// Not bounds-checked; the regular comes from a control made by MonitorRegularities
				// inside this array's range.
				PathLabels[(int)regularity][regular] = label;
			}

			// Raised outside the lock, so handlers can call GetPathLabel without deadlocking.
			ChangedSomething(new PathSpecifierEventArgs(regularity, regular));
		}

		/// <summary>
		/// Notifies a change in a path label.
		/// </summary>
		/// <param name="e">Event args containing the regularity and regular of path that changed.</param>
		private static void ChangedSomething(PathSpecifierEventArgs e)
		{
			// Taking a local copy avoids a race with unsubscription between the null check and the
			// call.
			EventHandler<PathSpecifierEventArgs> handler = PathLabelChanged;
			if (handler != null)
			{
				handler(null, e);
			}
		}
	}

	/// <summary>
	/// Event args for path changes.
	/// </summary>
	public class PathSpecifierEventArgs : EventArgs, IEquatable<PathSpecifierEventArgs>
	{
		private readonly AssignerRegularity regularity;
		private readonly int regular;

		/// <summary>
		/// Constructor for a path changed.
		/// </summary>
		/// <param name="regularity">Regularity of path changed.</param>
		/// <param name="regular">Regular of path changed.</param>
		public PathSpecifierEventArgs(AssignerRegularity regularity, int regular)
		{
			this.regularity = regularity;
			this.regular = regular;
		}

		public AssignerRegularity Regularity
		{
			get
			{
				return regularity;
			}
		}

		public int Regular
		{
			get
			{
				return regular;
			}
		}

		public bool Equals(PathSpecifierEventArgs other)
		{
			if (other == null) return false;
			if (ReferenceEquals(this, other)) return true;
			// The exact type check keeps equality symmetric when subclasses are compared.
			if (other.GetType() != GetType()) return false;
			return Regularity == other.Regularity && Regular == other.Regular;
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as PathSpecifierEventArgs);
		}

		public override int GetHashCode()
		{
			// Regularity goes in the high 16 bits, XORed with the regular; regulars of 65536 and
			// up overlap the regularity bits.
			return Convert.ToInt32(Regularity, System.Globalization.CultureInfo.InvariantCulture) << 16 ^ Regular;
		}
	}
}
