/*
 * Abstract base for translators that turn deserialized allowed-devices XML into an
 * AllowedDevicesConfig; each subclass passes its version, which names its trace source.
 */
namespace PRIRORA.SolraLor
{
    using System.Diagnostics;

    using PRIRORA.SolraLor.AllowedDevices;
    using PRIRORA.SolraLor.AllowedDevices.Xml;
    using PRIRORA.Severity;

    internal abstract class AspectAttributeActivityQueue
    {
        protected readonly SeverityTraceSource logger;

        protected System.Version version;

        internal abstract AllowedDevicesConfig BuildAssistant(AllowedDevicesConfigXml configXml);

        protected AspectAttributeActivityQueue(System.Version version)
        {
            this.version = version;
            // The version's string form is appended, e.g. "AllowedDevicesXmlTranslator_1.0.0" for
            // the 1.0.0 subclass.
            this.logger = new SeverityTraceSource("AllowedDevicesXmlTranslator_" + this.version, SourceLevels.Information);
        }
    }
}
