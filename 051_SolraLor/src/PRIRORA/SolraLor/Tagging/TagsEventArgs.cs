using System;

namespace PRIRORA.SolraLor.Tagging
{
    /// <summary>
    /// Event arguments for an event that is related to a Tag Source's tags.
    /// </summary>
    /// <typeparam name="TId">Type of Id associated with Tags.</typeparam>
    public class TagsEventArgs<TId> : IdEventArgs<TId>
        where TId : struct
    {
        #region Construction

        /// <summary>
        /// The tags array is stored as given; it is not copied.
        /// </summary>
        public TagsEventArgs(TId id, ITag[] tags)
            : base(id)
        {
            m_tags = tags;
        }

        #endregion

        #region Properties

        public ITag[] Tags => m_tags;

        #endregion
        
        #region Fields

        private readonly ITag[] m_tags;

        #endregion
    }
}
