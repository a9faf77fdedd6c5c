using System;

namespace PRIRORA.WelveZo.Annotations
{
    /// <summary>
    /// Marks a device parameter id as a macro acting on the ownership of all channels.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public sealed class ChannelOwnershipMacroAttribute : Attribute
    {
    }

    /// <summary>
    /// Marks a device parameter id as a macro acting on the ownership of all GPOs.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public sealed class GpoOwnershipMacroAttribute : Attribute
    {
    }

    /// <summary>
    /// Gives the offset a compensating trim reads when no compensation applies.
    /// </summary>
    public interface ISpecifiesGainCompensationNullOffset
    {
        float DefaultNullOffset { get; }
    }

    /// <summary>
    /// Names the compensated gain and compensation point parameters a gain compensation reset acts on.
    /// </summary>
    public interface ISpecifiesGainCompensationConfiguration<TParameterId> : ISpecifiesGainCompensationNullOffset
    {
        TParameterId CompensatedGainParameterId { get; }

        TParameterId CompensationPointParameterId { get; }
    }
}
