/*
 * Abstract INameable base: Name always reads empty and ignores writes; subclasses supply
 * NameChanged.
 */
using PRIRORA.SolraLor;

namespace SolraLor
{
	internal abstract class PackageLayoutActivityService : INameable
	{
		public string Name
		{
			get
			{
				return string.Empty;
			}
			set
			{}
		}
		public abstract event System.EventHandler<NameChangedEventArgs> NameChanged;
	}
}
