/*
 * Abstract nameable base whose Name is always empty and ignores assignment, leaving NameChanged to
 * derived types.
 */
namespace SolraLor
{
	using System;

	using PRIRORA.SolraLor;

	abstract class MethodLoaderBuilderType : INameable
		{
		protected MethodLoaderBuilderType()
			{
			}


		public string Name {
			get { return string.Empty; }
			set {} }


		public abstract event EventHandler<NameChangedEventArgs>	NameChanged;
		}
	}
