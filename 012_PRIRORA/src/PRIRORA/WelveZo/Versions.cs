namespace PRIRORA.WelveZo
{
    /// <summary>
    /// Describes current component versions.
    /// </summary>
    public static class Versions
    {
        /// <summary>
        /// Version 1 of the update / set / descriptor payload formats.
        /// </summary>
        public const int PayloadVersion1 = 1;

        /// <summary>
        /// The current version of the update / set / descriptor payload formats.
        /// </summary>
        public const int CurrentPayloadVersion = PayloadVersion1;

        /// <summary>
        /// Default parameter version used when the version is not specified.
        /// </summary>
        public const int DefaultParameterVersion = 1;
    }
}
