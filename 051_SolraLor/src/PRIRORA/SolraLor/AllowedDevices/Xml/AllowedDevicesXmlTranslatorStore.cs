namespace PRIRORA.SolraLor.AllowedDevices.Xml
{
    using System;
    using System.Collections.Generic;
    using Severity;
    using UtilsLib;

    public static class AllowedDevicesXmlTranslatorStore
    {
        private static readonly SeverityTraceSource ClassTraceSource = new SeverityTraceSource($"{nameof(AllowedDevicesXmlTranslatorStore)}", System.Diagnostics.SourceLevels.Information);

        private static readonly Dictionary<Version, AllowedDevicesXmlTranslator> Store = new Dictionary<Version, AllowedDevicesXmlTranslator>
                                                                                          {
                                                                                              { new Version(1, 0, 0), new AllowedDevicesXmlTranslatorV1() }
                                                                                          };

        /// <summary>
        /// Translates object-based implementation of the Allowed Devices configuration into native <see cref="AllowedDevicesConfig"/> form.
        /// </summary>
        /// <param name="xmlConfig">The XML representation.</param>
        /// <returns>The native configuration object, or null if the version is missing or not supported.</returns>
        public static AllowedDevicesConfig TranslateXml(AllowedDevicesConfigXml xmlConfig)
        {
            // Callers pass only a non-null object; the database calls this only after the loader
            // returned one.
            PriroraAssert.Assert(xmlConfig != null, $"{nameof(xmlConfig)} is null.");

            Version version;
            // A missing or unparsable version yields null rather than a guessed translator.
            if (xmlConfig.Version == null || !Version.TryParse(xmlConfig.Version, out version))
            {
                ClassTraceSource.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, "Unable to determine version of Allowed Devices List XML file, cannot proceed.");
                return null;
            }

            // An unsupported but parsable version returns null without a trace, unlike an
            // unparsable one.
            if (TryGetTranslator(version, out AllowedDevicesXmlTranslator converter))
            {
                return converter.Translate(xmlConfig);
            }

            return null;
        }

        /// <summary>
        /// Indicates whether the specified version is supported by this translator, and retrieves a corresponding implementation of <see cref="AllowedDevicesXmlTranslator"/> if so.
        /// </summary>
        /// <param name="version">The query version.</param>
        /// <param name="converter">The translator implementation to use when attepting to translate a version of the matching version to native form.</param>
        /// <returns><inheritdoc cref="Dictionary{TKey,TValue}.TryGetValue"/></returns>
        private static bool TryGetTranslator(Version version, out AllowedDevicesXmlTranslator converter)
        {
            PriroraAssert.Assert(version != null, $"{nameof(version)} is null.");

            return Store.TryGetValue(version, out converter);
        }
    }
}
