using System;
using PRIRORA.SolraLor.Parameters;

namespace SolraLor
{
	/// <summary>
	/// Base implementation of <see cref="IMapsToParameter"/> that never
	/// attaches to, detaches from or refreshes a parameter.
	/// </summary>
	internal abstract class ActionResolverRegistryTree : IMapsToParameter
	{
		/// <summary>
		/// Gets the <see cref="Parameter"/> this mapping refers to.
		/// </summary>
		/// <value>
		/// A <see cref="Parameter"/>.
		/// </value>
		public abstract Parameter Parameter { get; }

		/// <summary>
		/// Gets the unique <see cref="ParameterMappingKey"/> associated with this mapping.
		/// </summary>
		/// <value>A <see cref="ParameterMappingKey"/> unique to this mapping.</value>
		/// <exception cref="NotSupportedException" accessor="get">Always;
		/// this property does not make sense for this mapping.</exception>
		public ParameterMappingKey MappingKey
		{
			// Has no key, so any code that reads MappingKey for every mapping must exclude this
			// type.
			get { throw new NotSupportedException(); }
		}

		/// <summary>
		/// Begins attaching the <paramref name="attachingParameter"/> to the current control.
		/// </summary>
		/// <param name="attachingParameter">The <see cref="Parameter"/> to attach.</param>
		/// <returns>Always <b>false</b>.</returns>
		public bool BeginAttaching(Parameter attachingParameter)
		{
			// Returning false refuses the attach, so no control is bound.
			return false;
		}

		/// <summary>
		/// Ends attaching the <paramref name="attachingParameter"/> to the current control.
		/// </summary>
		/// <param name="attachingParameter">The <see cref="Parameter"/> to attach.</param>
		/// <returns>Always <b>false</b>.</returns>
		public bool EndAttaching(Parameter attachingParameter)
		{
			// Stays false to match BeginAttaching.
			return false;
		}

		/// <summary>
		/// Begins detaching the <paramref name="detachingParameter"/> from the current control.
		/// </summary>
		/// <param name="detachingParameter">The <see cref="Parameter"/> to detach.</param>
		/// <returns>Always <b>false</b>.</returns>
		public bool BeginDetaching(Parameter detachingParameter)
		{
			// Returning false refuses the detach.
			return false;
		}

		/// <summary>
		/// Ends detaching the <paramref name="detachingParameter"/> from the current control.
		/// </summary>
		/// <param name="detachingParameter">The <see cref="Parameter"/> to detach.</param>
		/// <returns>Always <b>false</b>.</returns>
		public bool EndDetaching(Parameter detachingParameter)
		{
			// Stays false to match BeginDetaching.
			return false;
		}

		/// <summary>
		/// Begins refreshing the attachment of the specified parameter.
		/// </summary>
		/// <param name="refreshingParameter">The parameter that should be refreshed.</param>
		/// <returns>Always <b>false</b>.</returns>
		public bool BeginRefreshingAttachment(Parameter refreshingParameter)
		{
			// Returning false means no refresh takes place.
			return false;
		}

		/// <summary>
		/// Ends refreshing the attachment of the specified parameter.
		/// </summary>
		/// <param name="refreshingParameter">The parameter that should be refreshed.</param>
		/// <returns>Always <b>false</b>.</returns>
		public bool EndRefreshingAttachment(Parameter refreshingParameter)
		{
			// Stays false to match BeginRefreshingAttachment.
			return false;
		}
	}
}
