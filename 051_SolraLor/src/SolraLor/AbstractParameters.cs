using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.UtilsLib;

namespace SolraLor
{
	/// <summary>
	/// This class helps with some default/base implementations.
	/// </summary>
	internal abstract class ParameterMapperBase : IMapsToParameter
	{
		//=====================================================
		// IMapsToParameter members
		//=====================================================

		/// <exception cref="T:System.NotSupportedException">Throws a <see cref="NotSupportedException" />.</exception>
		public ParameterMappingKey MappingKey => throw new NotSupportedException();

		/// <summary>
		/// Each hook returns false to decline the step; subclasses with real behaviour must hide or
		/// re-implement these members.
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

		/// <summary>
		/// Only the parameter must be supplied; MappingKey always throws, so callers that need a
		/// key cannot use this base as it is.
		/// </summary>
		public abstract Parameter Parameter { get; }
	}

	/// <summary>
	/// This class helps with some default/base implementations.
	/// </summary>
	internal abstract class ParameterControlProviderBase : IProvidesParameterControl
	{
		//=====================================================
		// IProvidesParameterControl members
		//=====================================================

		public IEnumerable<IMapsToParameter> GetControllersAndMonitors(int slaveIndex)
		{
			// The slave index is ignored; the base always reports no controllers or monitors.
			return Enumerable.Empty<IMapsToParameter>();
		}

		/// <summary>
		///   <para>
		///  Get all controllers and monitors in a dictionary with
		///  <see cref="IMapsToParameter.MappingKey">MappingKey.SlaveIndex</see>
		///  as key.
		/// </para>
		/// </summary>
		public Dictionary<int, IEnumerable<IMapsToParameter>> AllControllersAndMonitors => new Dictionary<int, IEnumerable<IMapsToParameter>>();

		/// <summary>
		/// Updates the family of
		/// the parameter connected to the controller/monitor
		/// </summary>
		public abstract void UpdateParameterFamily(int index, Families family);
	}
}
