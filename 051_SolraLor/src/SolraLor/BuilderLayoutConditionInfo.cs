using System;
using PRIRORA.SolraLor.Parameters;

namespace SolraLor
{
    /// <summary>
    /// Convenience base class: a control is a memory type (remote or local) which provides memory;
    /// i.e., a data-source
    /// </summary>
    internal abstract class BuilderLayoutConditionInfo :
        IMapsToParameter
    {
        /// <summary>
        /// Each derived control supplies the parameter it feeds as its data source.
        /// </summary>
        public abstract Parameter Parameter { get; }

        /// <summary>
        /// Convenience constructor
        /// </summary>
        protected BuilderLayoutConditionInfo()
        {
        }

        #region Implementation of IMapsToParameter

        /// <summary>Mapping key of this parameter-mapped instance</summary>
        public ParameterMappingKey MappingKey
        {
            // Throws NotSupportedException on every access, because a control has no mapping key
            // of its own.
            get { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Controls are never mapped to any parameters, as they are the data source that is mapped to one more monitors; thus,
        /// this method always returns 'false' and requests to attach are ignored
        /// </summary>
        /// <param name="attachingParameter">'ignored'</param>
        /// <returns>'Always false'</returns>
        public bool BeginAttaching(Parameter attachingParameter)
        {
            // All six attach, detach and refresh hooks return false, so a control never takes part
            // in parameter mapping.
            return false;
        }

        /// <summary>
        /// Controls are mapped to zero parameters, and thus never export an end-attaching event; therefore, end-attaching
        /// requests are ignored and false is always returned
        /// </summary>
        /// <param name="attachingParameter">'ignored'</param>
        /// <returns>'Always false'</returns>
        public bool EndAttaching(Parameter attachingParameter)
        {
            return false;
        }

        /// <summary>
        /// Controls are never mapped to any parameters, as they are the data source that is mapped to one more monitors; thus,
        /// this method always returns 'false' and requests to detach are ignored
        /// </summary>
        /// <param name="detachingParameter">'ignored'</param>
        /// <returns>'Always false'</returns>
        public bool BeginDetaching(Parameter detachingParameter)
        {
            return false;
        }

        /// <summary>
        /// Controls are mapped to zero parameters, and thus never export an end-detaching event; therefore, end-detaching
        /// requests are ignored and false is always returned
        /// </summary>
        /// <param name="detachingParameter">'ignored'</param>
        /// <returns>'Always false'</returns>
        public bool EndDetaching(Parameter detachingParameter)
        {
            return false;
        }

        /// <summary>
        /// Controls are never mapped to any parameters, as they are the data source that is mapped to one more monitors; thus,
        /// this method always returns 'false' and requests to refresh are ignored
        /// </summary>
        /// <param name="refreshingParameter">'ignored'</param>
        /// <returns>'Always false'</returns>
        public bool BeginRefreshingAttachment(Parameter refreshingParameter)
        {
            return false;
        }

        /// <summary>
        /// Controls are mapped to zero parameters, and thus never export an end-refreshing event; therefore, end-refreshing
        /// requests are ignored and false is always returned
        /// </summary>
        /// <param name="refreshingParameter">'ignored'</param>
        /// <returns>'Always false'</returns>
        public bool EndRefreshingAttachment(Parameter refreshingParameter)
        {
            return false;
        }

        #endregion
    }
}
