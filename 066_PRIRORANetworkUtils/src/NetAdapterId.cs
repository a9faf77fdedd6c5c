namespace PRIRORA.NetworkUtils
{
    /// <summary>
    ///   The net interface id.
    /// </summary>
    public enum NetAdapterId
    {
        /// <summary>
        ///   The first primary ocp adapter.
        /// </summary>
        OcpPrimary,

        /// <summary>
        ///   The second primary ocp adapter.
        /// </summary>
        OcpSecondary,

        /// <summary>
        ///   The first dante adapter.
        /// </summary>
        DantePrimary,

        /// <summary>
        ///   The second dante adapter.
        /// </summary>
        DanteSecondary,

        /// <summary>
        ///   The lan adapter.
        /// </summary>
        Lan,

        /// <summary>
        ///   The studio integration adapter.
        /// </summary>
        StudioIntegration
    }
}
