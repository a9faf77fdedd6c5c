/*
 * Provides an IMapsToParameter base whose attach, detach and refresh hooks all decline by
 * returning false, so subclasses only supply the Parameter they map.
 */
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Parameters;

namespace SolraLor
{
	internal abstract class MemoryHelper : IMapsToParameter
	{
		#region IMapsToParameter Members

		public ParameterMappingKey MappingKey
		{
			get
			{
				// Any read of MappingKey throws NotSupportedException, so callers must not rely on
				// it for these mappers.
				throw new System.NotSupportedException();
			}
		}

		public bool BeginAttaching(Parameter attachingParameter)
		{
			return false;
		}

		public bool EndAttaching(Parameter attachingParameter)
		{
			return false;
		}

		public bool BeginDetaching(Parameter detachingParameter)
		{
			return false;
		}

		public bool EndDetaching(Parameter detachingParameter)
		{
			return false;
		}

		public bool BeginRefreshingAttachment(Parameter refreshingParameter)
		{
			return false;
		}

		public bool EndRefreshingAttachment(Parameter refreshingParameter)
		{
			return false;
		}

		#endregion

		/// <summary>
		///     Gets the <see cref="Parameter"/> mapped by the mapper.
		/// </summary>
		public abstract Parameter Parameter { get; }
	}
}
