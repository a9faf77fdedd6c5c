/*
 * Pairs a title with a command and keeps such schemes in a collection whose Any property reports,
 * with change notification, whether it holds items.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace PRIRORA.DisplayUtils
{

	/// <summary>
	/// A named scheme that can be applied through a command.
	/// </summary>
	public class NamingScheme : IEquatable<NamingScheme>
	{
		private string name = string.Empty;
		private ICommand load;

		/// <summary>
		/// Standard constructor
		/// </summary>
		public NamingScheme() { }


		/// <summary>
		/// Gets and sets the Title
		/// </summary>
		public string Title
		{
			get { return name; }
			set { name = value; }
		}

		/// <summary>
		/// Gets and sets the Apply command.
		/// </summary>
		public ICommand Apply
		{
			get { return load; }
			set { load = value; }
		}

		#region IEquatable<NamingScheme> Members

		public bool Equals(NamingScheme other)
		{
			if (other == null)
				return false;

			if (ReferenceEquals(other, this))
				return true;

			// Equality uses only the title, compared as an ordinal, case-sensitive match. The
			// Apply command plays no part.
			return string.Equals(Title, other.Title, StringComparison.Ordinal);
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as NamingScheme);
		}

		public override int GetHashCode()
		{
			// Hashes the field that Title reads, so equal schemes hash alike.
			return name.GetHashCode();
		}
		#endregion
	}

	public class NamingSchemeCollection : ObservableCollection<NamingScheme>
	{
		private bool any;
		public NamingSchemeCollection() { }

		/// <summary>
		/// Any is seeded here because copying the initial items raises no CollectionChanged.
		/// </summary>
		public NamingSchemeCollection(IEnumerable<NamingScheme> collection) : base(collection) { any = Count != 0; }

		public bool Any
		{
			get { return any; }
			private set
			{
				if (value == any)
					return;
				any = value;
				OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("Any"));
			}
		}

		protected override void OnCollectionChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			base.OnCollectionChanged(e);
			// The Any setter notifies only when the value flips, as on the first add or the last
			// remove.
			Any = Count != 0;
		}
	}
}
