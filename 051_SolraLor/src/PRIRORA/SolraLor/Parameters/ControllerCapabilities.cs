namespace PRIRORA.SolraLor.Parameters
{
    using System;

    /// <summary>
    /// Representation of what controllers for a given <see cref="Parameter"/> is allowed to do.
    /// </summary>
    [Flags]
    public enum ControllerCapabilities
    {
        /// <summary>
        /// Keeps a controller in sync with the value of the <see cref="Parameter"/> without allowing the controller to request change.
        /// </summary>
        Observing = 1,

        /// <summary>
        /// Enables a controller to request change to the <see cref="Parameter"/> on an associated <see cref="Family"/>.
        /// </summary>
        Recalling = 1 << 1,

        /// <summary>
        /// Enables a controller to request storage of the <see cref="Parameter"/> value.
        /// </summary>
        Storing = 1 << 2,
    }
}
