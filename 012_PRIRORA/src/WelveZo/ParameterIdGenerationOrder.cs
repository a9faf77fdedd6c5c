/*
 * Builds an order of all defined parameter IDs in which each ID comes after its dependencies. The
 * constructor walks the attribute-derived dependency lists depth-first, and enumeration then
 * yields that fixed list.
 */
using System.Linq;
using System.Collections.Generic;
using PRIRORA.UtilsLib;
using PRIRORA.WelveZo;
using System;
using System.Collections;

namespace WelveZo
{
	internal class ParameterIdGenerationOrder : IEnumerable<ParameterId>
	{
		/// <summary>
		/// Capacity is the enum's value count, so the list does not need to grow.
		/// </summary>
		private readonly List<ParameterId> ordered = new List<ParameterId>( ParameterIdCount );

		private static readonly Int32 ParameterIdCount = Enum.GetValues( typeof(ParameterId) ).Length;

		private static readonly Dictionary<ParameterId, ParameterId[]> Dependencies =
			AttributeHelpers.GetMultiFromEnumEntries<ParameterId, DependencyAttribute>()
				.ToDictionary( entry => entry.Key,
					entry => entry.Value == null ? null : entry.Value.Select( attribute => attribute.ParameterId ).ToArray() );

		public ParameterIdGenerationOrder()
		{
			Build( new List<ParameterId>() );
		}

		public static IEnumerable<ParameterId> GetDependencies( ParameterId id )
		{
			IEnumerable<ParameterId> dependencies = Dependencies[id];
			return dependencies ?? Enumerable.Empty<ParameterId>();
		}

		private void Build( ICollection<ParameterId> visiting )
		{
			// Where is evaluated lazily, so IDs already appended as another ID's dependency are
			// skipped here. Groups come in ascending key order.
			foreach( var id in
				ParameterIdHelpers.Defined.GroupBy( ParameterIdHelpers.IsDereferencedByChannel ).OrderBy( group => group.Key )
					.SelectMany( group => group.AsEnumerable() ).Where( IsNotYetOrdered ) )
			{
				Visit( id, visiting );
			}
		}

		private void Visit( ParameterId id, ICollection<ParameterId> visiting )
		{
			var dependencies = GetDependencies( id );

			if( dependencies != null )
			{
				// The current path is tracked, so an ID reached again through its own dependencies
				// raises an error instead of recursing forever.
				if( visiting.Contains( id ) )
					throw new ApplicationException( "Detected circular dependency in parameter IDs" );

				visiting.Add( id );

				foreach( var dependency in dependencies.Where( IsNotYetOrdered ) )
				{
					Visit( dependency, visiting );
				}

				visiting.Remove( id );
			}

			// Each ID is appended only after its dependencies, so if A depends on B, B lands
			// before A.
			ordered.Add( id );
		}

		public IEnumerator<ParameterId> GetEnumerator()
		{
			return ordered.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		/// <summary>
		/// This is a linear search of the ordered list.
		/// </summary>
		private bool IsNotYetOrdered( ParameterId id )
		{
			return !ordered.Contains( id );
		}
	}
}
