using System;
using PRIRORA.SolraLor.Parameters;

namespace SolraLor
{
	/// <summary>
	/// Base for parameter mappers: every attach, detach and refresh hook returns false by default,
	/// and MappingKey is unsupported.
	/// </summary>
	internal abstract class ParameterMapperBase: IMapsToParameter
	{
		/// <summary>
		/// Getter may be used to return a reference to the same object each time it is called,
		/// or to return effectively a copy of (or refreshed values for) the same parameter.
		/// </summary>
		public abstract PRIRORA.SolraLor.Parameters.Parameter Parameter { get; }

		protected ParameterMapperBase()
		{
		}

		/// <summary>
		/// Throws System.NotSupportedException
		/// Implements a member of the IMapsToParameter interface.
		/// </summary>
		public ParameterMappingKey MappingKey => throw new NotSupportedException();

		/// <summary>
		/// Default implementation returns False.
		/// Is called after the specified parameter has been added to the system but before it is attached.
		/// Implements a member of the IMapsToParameter interface.
		/// </summary>
		public bool BeginAttaching(PRIRORA.SolraLor.Parameters.Parameter attachingParameter)
		{
			return false;
		}

		/// <summary>
		/// Default implementation returns False.
		/// Is called right after the parameter has been definitively attached to the system, providing
		/// a final opportunity to cancel the attachment (though no substantive changes have been made yet).
		/// Implements a member of the IMapsToParameter interface.
		/// </summary>
		public bool EndAttaching(PRIRORA.SolraLor.Parameters.Parameter attachingParameter)
		{
			return false;
		}

		/// <summary>
		/// Default implementation returns False.
		/// Is called after the specified parameter has been definitively attached to the system.
		/// Implements a member of the IMapsToParameter interface.
		/// </summary>
		public bool BeginDetaching(PRIRORA.SolraLor.Parameters.Parameter detachingParameter)
		{
			return false;
		}

		/// <summary>
		/// Default implementation returns False.
		/// Is called right after the parameter has been removed from the system, providing
		/// a final opportunity to demand that it be reattached.
		/// Implements a member of the IMapsToParameter interface.
		/// </summary>
		public bool EndDetaching(PRIRORA.SolraLor.Parameters.Parameter detachingParameter)
		{
			return false;
		}

		/// <summary>
		/// Default implementation returns False.
		/// Is called after the specified parameter appears to be refreshing at the device.
		/// Implements a member of the IMapsToParameter interface.
		/// </summary>
		public bool BeginRefreshingAttachment(PRIRORA.SolraLor.Parameters.Parameter refreshingParameter)
		{
			return false;
		}

		/// <summary>
		/// Default implementation returns False.
		/// Is called right after the device has fully confirmed the complete parameter refresh.
		/// Implements a member of the IMapsToParameter interface.
		/// </summary>
		public bool EndRefreshingAttachment(PRIRORA.SolraLor.Parameters.Parameter refreshingParameter)
		{
			return false;
		}
	}
}
