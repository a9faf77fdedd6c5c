namespace PRIRORA.SolraLor.Parameters
{
    /// <summary>
    /// Defines base relationship between a reference type and <see cref="Parameter"/>.
    /// </summary>
    public interface IMapsToParameter
    {
        /// <summary>
        /// Optional key used to uniquely map this instance to a <see cref="Parameter"/> instance.
        /// </summary>
        ParameterMappingKey MappingKey { get; }

        /// <summary>
        /// Implementer of <see cref="IMapsToParameter"/> has been bound to a <see cref="Parameter"/>.
        /// </summary>
        Parameter Parameter { get; }

        /// <summary>
        /// Begins -- but does not complete -- attaching to the specified <paramref name="attachingParameter"/> (as the first operation in that process).
        /// </summary>
        /// <param name="attachingParameter">The <see cref="Parameter"/> for attaching.</param>
        /// <returns><see langword="true"/> if attaching is successful, otherwise <see langword="false"/>.</returns>
        bool BeginAttaching(Parameter attachingParameter);

        /// <summary>
        /// Ends -- but does not begin -- attaching to the specified <paramref name="attachingParameter"/> (as the final operation in that process).
        /// </summary>
        /// <param name="attachingParameter">The <see cref="Parameter"/> that was attached.</param>
        /// <returns>Whether or not the attaching was a success.</returns>
        bool EndAttaching(Parameter attachingParameter);

        /// <summary>
        /// Begins -- but does not complete -- detaching from the specified <paramref name="detachingParameter"/> (as the first operation in that process).
        /// </summary>
        /// <param name="detachingParameter">The <see cref="Parameter"/> for detaching.</param>
        /// <returns><see langword="true"/> if detaching is successful, otherwise <see langword="false"/>.</returns>
        bool BeginDetaching(Parameter detachingParameter);

        /// <summary>
        /// Ends -- but does not begin -- detaching from the specified <paramref name="detachingParameter"/> (as the final operation in that process).
        /// </summary>
        /// <param name="detachingParameter">The <see cref="Parameter"/> that was detached.</param>
        /// <returns>Whether or not the detaching was a success.</returns>
        bool EndDetaching(Parameter detachingParameter);

        /// <summary>
        /// Begins refreshing any attachment this local controller has made with the <paramref name="refreshingParameter"/>.
        /// </summary>
        /// <param name="refreshingParameter">The <see cref="Parameter"/> for refreshing attachment.</param>
        /// <returns><see langword="true"/> if refreshing attachment is successful, otherwise <see langword="false"/>.</returns>
        bool BeginRefreshingAttachment(Parameter refreshingParameter);

        /// <summary>
        /// Ends refreshing any attachment this local controller has made with the <paramref name="refreshingParameter"/>.
        /// </summary>
        /// <param name="refreshingParameter">The <see cref="Parameter"/> that was attached.</param>
        /// <returns>Whether or not the refreshing attachment was a success.</returns>
        bool EndRefreshingAttachment(Parameter refreshingParameter);
    }
}
