using System;

namespace PRIRORA.DanteStageBox.Driver.Models
{
    /// <summary>
    /// Marks a stage box device driver. Nothing reads it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class StageBoxDeviceContractsAttribute : Attribute
    {
    }
}
