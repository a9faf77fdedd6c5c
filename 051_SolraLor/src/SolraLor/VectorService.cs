using PRIRORA.SolraLor.Parameters;

namespace SolraLor
{
    /// <summary>
    /// Base class for controllers and monitors that map to a parameter and refuse all attachment steps.
    /// </summary>
    internal abstract class VectorService : IMapsToParameter
    {
        /// <summary>
        /// Always empty; names must come from the mapped Parameter.
        /// </summary>
        public string Name
        {
            get { return string.Empty; }
        }

        public abstract Parameter Parameter { get; }

        /// <summary>
        /// Every attach, detach and refresh step returns false, which reports the step as refused,
        /// so a controller built on this base never takes part in attachment.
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
