/*
 * Gives IMapsToParameter implementations a base in which every attach, detach and refresh hook
 * does nothing and returns false. Subclasses only need to supply Parameter.
 */
using System;

namespace SolraLor {
    internal abstract class ParameterMappingBase : PRIRORA.SolraLor.Parameters.IMapsToParameter {
        public abstract PRIRORA.SolraLor.Parameters.Parameter Parameter { get; }

        public PRIRORA.SolraLor.Parameters.ParameterMappingKey MappingKey {
            // Reading MappingKey always throws NotSupportedException, so callers must not depend
            // on it for these mappings.
            get { throw new System.NotSupportedException(); }
        }

        /// <summary>
        /// This and each of the Begin/End hooks below ignore the parameter passed in and return
        /// false.
        /// </summary>
        public bool BeginAttaching(PRIRORA.SolraLor.Parameters.Parameter attachingParameter) {
            return false;
        }

        public bool EndAttaching(PRIRORA.SolraLor.Parameters.Parameter attachingParameter) {
            return false;
        }

        public bool BeginDetaching(PRIRORA.SolraLor.Parameters.Parameter detachingParameter) {
            return false;
        }

        public bool EndDetaching(PRIRORA.SolraLor.Parameters.Parameter detachingParameter) {
            return false;
        }

        public bool BeginRefreshingAttachment(PRIRORA.SolraLor.Parameters.Parameter refreshingParameter) {
            return false;
        }

        public bool EndRefreshingAttachment(PRIRORA.SolraLor.Parameters.Parameter refreshingParameter) {
            return false;
        }
    }
}
