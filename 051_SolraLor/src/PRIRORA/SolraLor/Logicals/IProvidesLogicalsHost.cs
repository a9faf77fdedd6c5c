namespace PRIRORA.SolraLor.Logicals
{
    using Domains;

    /// <summary>
    /// Provides access to the logicals <see cref="Host"/>.
    /// </summary>
    public interface IProvidesLogicalsHost
    {
        /// <summary>
        /// The logicals <see cref="Host"/>.
        /// </summary>
        Host LogicalsHost { get; }
    }
}
