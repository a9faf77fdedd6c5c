/*
 * Abstract IMapsToParameter base whose attach, detach and refresh hooks come in Begin/End pairs.
 * Each hook returns false without using the parameter it receives, and subclasses provide only the
 * mapped Parameter.
 */
using Utils;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Connections;
using PRIRORA.SolraLor.Parameters;

namespace SolraLor
{
    internal abstract class StoreManager : IMapsToParameter
    {
        /// <summary>
        /// Always an empty string; the value is not taken from Parameter.
        /// </summary>
        public string Name { get { return string.Empty; } }

        public abstract Parameter Parameter { get; }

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
