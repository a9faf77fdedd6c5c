/*
 * Base for parameter mappings where derived classes supply only Parameter. The name is empty, and
 * every attach, detach and refresh hook returns false without acting on its argument.
 */
using sslio = PRIRORA.SolraLor.Parameters;

namespace SolraLor
{
    internal abstract class DomainEventArgsServerLayout : sslio.IMapsToParameter
    {
        #region Methods
        public abstract sslio.Parameter Parameter { get; }

        public string Name => string.Empty;

        public bool BeginAttaching(sslio.Parameter attachingParameter) => false;

        public bool EndAttaching(sslio.Parameter attachingParameter) => false;

        public bool BeginDetaching(sslio.Parameter detachingParameter) => false;

        public bool EndDetaching(sslio.Parameter detachingParameter) => false;

        public bool BeginRefreshingAttachment(sslio.Parameter refreshingParameter) => false;

        public bool EndRefreshingAttachment(sslio.Parameter refreshingParameter) => false;
        #endregion
    }
}
