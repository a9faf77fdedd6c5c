using System.ComponentModel;
using PRIRORA.WelveZo;

namespace PRIRORA.SB_32_24
{
    /// <summary>
    /// Diagnostic events expose one parameter, their count.
    /// </summary>
    public enum DiagnosticEventParameterId
    {
        [ParameterId(ParameterId.EventCount)]
        [ReadOnly(true)]
        Count
    }
}
