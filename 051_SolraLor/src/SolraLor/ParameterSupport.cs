using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor.Parameters;

namespace SolraLor
{
  /// <summary>
  /// Abstract base class defining "do nothing" implementations for shared <see cref="IMapsToParameter"/> instance
  /// behavior for pre-parameters support devices.
  /// </summary>
  internal abstract class DialogHelperActivityService : IMapsToParameter
  {
    #region Abstract Properties

    /// <summary>
    /// Gets a disconnected parameter instance whose contents reflect those of the device.
    /// </summary>
    public abstract Parameter Parameter { get; }

    #endregion

    #region IMapsToParameter Implementation

    /// <summary>
    /// Always throws - I cannot be mapped to.
    /// </summary>
    /// <exception cref="System.NotSupportedException">Always.</exception>
    public ParameterMappingKey MappingKey
    {
      // Callers must not read MappingKey on these devices; it always throws rather than returning
      // a null key.
      get { throw new System.NotSupportedException(); }
    }

    /// <summary>
    /// Always false - not supported by pre-parameters support devices.
    /// </summary>
    /// <param name="attachingParameter">Ignored.</param>
    /// <returns>Always false.</returns>
    public bool BeginAttaching(Parameter attachingParameter)
    {
      // Every attach, detach and refresh hook returns false, which reports the step as not done,
      // and none of them touches the parameter.
      return false;
    }

    /// <summary>
    /// Always false - not supported by pre-parameters support devices.
    /// </summary>
    /// <param name="attachingParameter">Ignored.</param>
    /// <returns>Always false.</returns>
    public bool EndAttaching(Parameter attachingParameter)
    {
      return false;
    }

    /// <summary>
    /// Always false - not supported by pre-parameters support devices.
    /// </summary>
    /// <param name="detachingParameter">Ignored.</param>
    /// <returns>Always false.</returns>
    public bool BeginDetaching(Parameter detachingParameter)
    {
      return false;
    }

    /// <summary>
    /// Always false - not supported by pre-parameters support devices.
    /// </summary>
    /// <param name="detachingParameter">Ignored.</param>
    /// <returns>Always false.</returns>
    public bool EndDetaching(Parameter detachingParameter)
    {
      return false;
    }

    /// <summary>
    /// Always false - not supported by pre-parameters support devices.
    /// </summary>
    /// <param name="refreshingParameter">Ignored.</param>
    /// <returns>Always false.</returns>
    public bool BeginRefreshingAttachment(Parameter refreshingParameter)
    {
      return false;
    }

    /// <summary>
    /// Always false - not supported by pre-parameters support devices.
    /// </summary>
    /// <param name="refreshingParameter">Ignored.</param>
    /// <returns>Always false.</returns>
    public bool EndRefreshingAttachment(Parameter refreshingParameter)
    {
      return false;
    }

    #endregion
  }

  /// <summary>
  /// Simple base class for all devices that provide no parameter control support.
  /// </summary>
  internal abstract class ConditionServiceActivityService : IProvidesParameterControl
  {
    #region Instance Methods

    /// <summary>
    /// Empty enumerable - nothing provided.
    /// </summary>
    /// <returns>Always provides an empty enumerable.</returns>
    public IEnumerable<IMapsToParameter> GetControllersAndMonitors(int slaveIndex)
    {
      // The slave index is ignored; every index yields the same empty sequence.
      return Enumerable.Empty<IMapsToParameter>();
    }

		/// <summary>
		/// Updates the parameter family at the index specified.
		/// </summary>
		/// <param name="index">Index of the parameter family.</param>
		/// <param name="family">New parameter family.</param>
		public abstract void UpdateParameterFamily(int index, Families family);

		#endregion

		#region Dynamic Slave Property

		/// <summary>
		/// Returns a default empty dictionary.
		/// </summary>
		public Dictionary<int, IEnumerable<IMapsToParameter>> AllControllersAndMonitors
    {
      // A new dictionary is built on every get, so additions made by a caller are never kept.
      get { return new Dictionary<int, IEnumerable<IMapsToParameter>>(); }
    }

    #endregion
  }
}
