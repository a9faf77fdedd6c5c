using System;
using PRIRORA.SolraLor;

namespace SolraLor
{
	/// <summary>
	/// Base class for implementation of objects with a variable name.
	/// </summary>
	internal abstract class DeploymentOptionsRegistryTree : INameable
	{
		/// <summary>
		/// Gets or sets the name of the object.
		/// </summary>
		/// <value>The object's name.</value>
		/// <remarks>This is just a placeholder implementation of <see cref="INameable" /> which
		/// does nothing and should be hidden by the derived classes.</remarks>
		public string Name
		{
			// The name is always empty and assignments are discarded, so derived classes must
			// supply a real name.
			get { return string.Empty; }
			set { }
		}

		/// <summary>
		/// Occurs when the <see cref="Name" /> property changed.
		/// </summary>
		public abstract event EventHandler<NameChangedEventArgs> NameChanged;
	}
}
