namespace PRIRORA.SB_32_24
{
    /// <summary>
    /// Parameters of a Dante module with sample rate conversion.
    /// </summary>
    public enum DanteModuleWithSrcParameterId
    {
        SourceName,
        BacklightBrightness
    }
}
