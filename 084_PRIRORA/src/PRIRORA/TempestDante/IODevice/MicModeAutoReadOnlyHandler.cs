/*
 * Keeps a device's mic-only parameters writable only while the analogue input mode is Mic. The
 * static constructor reads attributes on the TParameterId enum once per enum type. Members marked
 * MicModeOnly form the set of IDs to lock, and the first member marked ProvidesAnalogueInputMode
 * names the mode parameter. Each instance looks up that mode parameter and the matching parameters
 * from its provider. It applies the current mode at once, then re-applies it on every preview
 * update until disposed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.WelveZo;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.SolraLor;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.WelveZo.Annotations;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.UtilsLib;

namespace PRIRORA.TempestDante.IODevice
{
    /// <summary>
    /// This class decorates a given IODevice by ensuring that its mic-mode-only parameters become
    /// read-only or writable in response to changes of the analogue input mode parameter. The
    /// parameters are found via attributes on the parameter ID enum, so the object is not
    /// hardwired to any particular device.
    /// </summary>
    public sealed class MicModeAutoReadOnlyHandler<TParameterId> : HardwareObject
        where TParameterId : struct
    {
        #region Internal parameters fetched from the map

        /// <summary>
        /// Static, so it is computed once per closed generic type; enum members whose MicModeOnly
        /// lookup yields null are left out.
        /// </summary>
        private static readonly HashSet<TParameterId> parameterIds;
        private static readonly TParameterId gainParameterId;
        private readonly Control.EnumDeviceParameter<AnalogueInputMode> gainParameter;
        private readonly DeviceParameter[] parameters;
        #endregion

        #region Static constructor
        static MicModeAutoReadOnlyHandler() {
            parameterIds =
                new HashSet<TParameterId>
                (AttributeHelpers.GetFromEnumEntries<TParameterId, MicModeOnlyAttribute>()
                    .Where(kv => kv.Value != null)
                    .Select(kv => kv.Key)
                    .ToArray());

            // If no enum member carries ProvidesAnalogueInputMode, First throws; the catch turns
            // that into an assertion, and gainParameterId keeps default(TParameterId).
            try {
                gainParameterId =
                    AttributeHelpers.GetFromEnumEntries<TParameterId, ProvidesAnalogueInputModeAttribute>()
                        .First(kv => kv.Value != null).Key;
            }
            catch (InvalidOperationException) {
                PriroraAssert.Assert(false,
                    $"At least one entry in the parameter ID enum must be attributed as {typeof(ProvidesAnalogueInputModeAttribute)}");
            }
        }
        #endregion

        #region Constructor, factory and destructor

        /// <summary>
        /// Constructs an instance of a parameter automatic handler.
        /// </summary>
        /// <param name="parametersProvider">Iterate over the set of parameters the IO provides.</param>
        public MicModeAutoReadOnlyHandler(IHostsAccessibleDeviceParameters<TParameterId> parametersProvider) {
            gainParameter =
                parametersProvider.GetDeviceParameter<Control.EnumDeviceParameter<AnalogueInputMode>>(gainParameterId);
            // A null lookup result means the provider has no usable mode parameter, so
            // construction fails rather than leaving a handler with nothing to watch.
            if (gainParameter == null) {
                throw new ArgumentException($"{gainParameterId} must be associated with one provided parameter",
                    nameof(parametersProvider));
            }
            parameters = SelectMicModeOnlyParameters(parametersProvider);
            // With no mic-only parameters present there is nothing to lock, so no event handler is
            // attached.
            if (parameters.Length == 0)
                return;

            gainParameter.PreviewValueUpdated += OnGainParameterPreviewValueUpdated;
            // Applies the current mode once, so the locks are right before any update arrives; for
            // example, a current value of Line locks every selected parameter immediately.
            UpdateReadOnlyState(gainParameter.FormattedValue);
        }

        /// <summary>
        /// Keeps only provider entries whose ID is in the attribute-derived set; IDs in the set
        /// that the provider lacks are skipped.
        /// </summary>
        private static DeviceParameter[] SelectMicModeOnlyParameters(IHostsAccessibleDeviceParameters<TParameterId> parametersProvider)
        {
            return
                parametersProvider.ParametersById.Where(p => parameterIds.Contains(p.Key))
                    .Select(p => p.Value)
                    .ToArray();
        }


        #endregion

        /// <summary>
        /// Example: Mic gives locked = false and unlocks the parameters; Line or any other value
        /// gives locked = true.
        /// </summary>
        private void UpdateReadOnlyState(AnalogueInputMode mode)
        {
            // Only Mic counts as mic mode. Every other mode locks the mic-only parameters.
            var locked = mode != AnalogueInputMode.Mic;
            foreach (var n in parameters)
            {
                n.UpdateReadOnly(gainParameter, locked, true);
            }
        }

        #region Event handler implementations

        private void OnGainParameterPreviewValueUpdated(object sender, ParameterValueEventArgs<AnalogueInputMode> e)
        {
            UpdateReadOnlyState (e.Value);
        }

        #endregion

        #region Destructor boilerplate

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    // Detaches from the mode parameter so it no longer calls into this handler;
                    // the finally block makes base disposal run even if this step throws.
                    gainParameter.PreviewValueUpdated -= OnGainParameterPreviewValueUpdated;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        #endregion

    }
}
