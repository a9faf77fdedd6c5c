/*
 * Supplies a parameter-factory lookup for diagnostic event parameters. Its table maps only the
 * Warning id, to the event-count parameter's Factory type, and the base class reads it through the
 * ParameterFactories override.
 */
using PRIRORA.DanteStageBox;
using PRIRORA.DanteStageBox.Annotations;
using PRIRORA.IODevice.Control;
using System;
using System.Collections.Generic;

namespace DanteStageBox.Driver
{
    internal sealed class FileInfo : ParameterFactoryLookup<DiagnosticEventParameterId>
    {
        public FileInfo() { }

        /// <summary>
        /// Static, so every instance shares this one table; ids other than Warning have no entry.
        /// </summary>
        private static readonly Dictionary<DiagnosticEventParameterId, Type> parameterFactories = new Dictionary<DiagnosticEventParameterId, Type> { { DiagnosticEventParameterId.Warning, typeof( PRIRORA.TempestDante.IODevice.Control.EventCountDeviceParameter.Factory ) } };

        /* OVERRIDE. */

        protected override Dictionary<DiagnosticEventParameterId, Type> ParameterFactories { get { return parameterFactories; } }
    }
}
