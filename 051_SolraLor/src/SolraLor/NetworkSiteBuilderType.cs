/*
 * Abstract parameter mapper in which subclasses supply only the parameter; the mapping key is
 * unsupported, and every attach, detach and refresh step reports false.
 */
using PRIRORA.SolraLor.Parameters;

namespace SolraLor
{
	abstract class NetworkSiteBuilderType: IMapsToParameter
	{
		public abstract Parameter Parameter
		{
			get;
		}

		public ParameterMappingKey MappingKey
		{
			get
			{
				// Any read of the key throws.
				throw new System.NotSupportedException();
			}
		}

		/// <summary>
		/// Returns false without using the given parameter; the other five steps behave the same
		/// way.
		/// </summary>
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
	}
}
