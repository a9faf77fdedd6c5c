/*
 * Abstract base for version-specific translators from the XML config model to
 * AllowedDevicesConfig. The constructor stores the version and names a per-instance trace source
 * after it.
 */
namespace SolraLor
{
    using System;
    using PRIRORA.SolraLor.AllowedDevices;
    using PRIRORA.SolraLor.AllowedDevices.Xml;
    using PRIRORA.Severity;

    /// <summary>
    /// Base representation of an object capable of translating an <see cref="AllowedDevicesConfigXml"/> into native form.
    /// </summary>
    abstract class AllowedDevicesXmlTranslator
    {
        protected readonly SeverityTraceSource InstanceTraceSource;

        protected Version TranslatorVersion;

        protected AllowedDevicesXmlTranslator(Version version)
        {
            this.TranslatorVersion = version;
            // The null-conditional stops a null version from throwing; the source name then just
            // ends with the underscore.
            this.InstanceTraceSource = new SeverityTraceSource($"{nameof(AllowedDevicesXmlTranslator)}_{this.TranslatorVersion?.ToString()}", System.Diagnostics.SourceLevels.Information);
        }

        internal abstract AllowedDevicesConfig Translate(AllowedDevicesConfigXml xmlConfig);
    }
}
