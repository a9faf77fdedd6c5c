/*
 * A parameter mapping whose only abstract member is Parameter. It declines every attach, detach
 * and refresh step by returning false, whatever parameter is passed, and reading its MappingKey
 * throws.
 */
using System;

using PRIRORA.UtilsLib;

namespace PRIRORA.SolraLor.Parameters
{
    abstract class ImageEditor : IMapsToParameter
    {
        public abstract Parameter Parameter { get; }

        public ParameterMappingKey MappingKey
        {
            // Each read throws NotSupportedException, so callers must not ask this type for a
            // mapping key.
            get { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Both the Begin and End halves return false, so callers see a refusal at each phase.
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
