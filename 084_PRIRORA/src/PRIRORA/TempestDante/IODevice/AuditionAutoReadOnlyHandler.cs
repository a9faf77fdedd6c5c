/*
 * Makes a set of device parameters read-only while an audition-mode switch is on, and releases
 * them when it goes off. The static constructor reads attributes from the TParameterId enum once
 * for each closed generic type. It finds which IDs are affected and which ID carries the audition
 * state. Each instance then looks those IDs up in one parameter provider and subscribes to the
 * state parameter's preview updates, and Dispose removes that subscription.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Parameter;
using PRIRORA.SolraLor;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.WelveZo.Annotations;
using PRIRORA.UtilsLib;

namespace PRIRORA.TempestDante.IODevice
{
    public sealed class AuditionAutoReadOnlyHandler<TParameterId> : HardwareObject where TParameterId : struct
    {
        /// <summary>
        /// Filled once per TParameterId from the enum entries whose ReadOnlyDuringAudition
        /// attribute is present, and shared by every instance with the same type argument.
        /// </summary>
        private static readonly HashSet<TParameterId> IdsMadeReadonlyWhileInAudition;
        private static readonly TParameterId AuditionModeStateId;
        private readonly BoolDeviceParameter<bool> auditionModeState;
        private readonly DeviceParameter[] allAddressesParametersDuringAudition;

        static AuditionAutoReadOnlyHandler()
        {
            IdsMadeReadonlyWhileInAudition = new HashSet<TParameterId>(
                AttributeHelpers.GetFromEnumEntries<TParameterId, ReadOnlyDuringAuditionAttribute>()
                    .Where(pair => pair.Value != null)
                    .Select(pair => pair.Key)
                );

            TParameterId id;
            try
            {
                // First throws InvalidOperationException when no enum entry has the attribute. The
                // catch then falls back to the default enum value and asserts.
                id = AttributeHelpers.GetFromEnumEntries<TParameterId, ProvidesAuditionModeStateAttribute>()
                    .First(pair => pair.Value != null)
                    .Key;
            }
            catch (InvalidOperationException)
            {
                id = default(TParameterId);
                PriroraAssert.Assert(false, $@"At least one entry in the parameter ID enum must be attributed as {typeof(ProvidesAuditionModeStateAttribute)}");
            }

            AuditionModeStateId = id;
        }

        public AuditionAutoReadOnlyHandler(IHostsAccessibleDeviceParameters<TParameterId> parametersProvider)
        {
            // Throws ArgumentException instead of continuing when the provider has no boolean
            // parameter for the state ID, because every later step reads auditionModeState.
            auditionModeState = parametersProvider.GetDeviceParameter<BoolDeviceParameter<bool>>(AuditionModeStateId);
            if (auditionModeState == null)
            {
                throw new System.ArgumentException($@"{AuditionModeStateId} must be associated with one provided parameter", nameof(parametersProvider));
            }

            allAddressesParametersDuringAudition = parametersProvider.ParametersById
                        .Where(kvp => IdsMadeReadonlyWhileInAudition.Contains(kvp.Key))
                        .Select(kvp => kvp.Value)
                        .ToArray();

            // With no affected parameters the handler never subscribes, so audition state changes
            // are not observed at all.
            if (allAddressesParametersDuringAudition.Length == 0)
            {
                return;
            }

            auditionModeState.PreviewValueUpdated += OnAuditionModeStateChange;
        }

        private void MirrorSwitchToChannels(bool inAuditionMode)
        {
            foreach (DeviceParameter param in allAddressesParametersDuringAudition)
            {
                // The audition-mode parameter itself is passed as the first argument for every
                // entry, on every call.
                param.UpdateReadOnly(auditionModeState, inAuditionMode, appliedDuringReset: true);

                // Only when audition mode turns off is each parameter also told to suspend state
                // ownership for one update; turning it on skips this step.
                if (!inAuditionMode)
                {
                    param.SuspendStateOwnershipForOneUpdate();
                }
            }
        }

        private void OnAuditionModeStateChange(object sender, ParameterValueEventArgs<bool> args)
        {
            MirrorSwitchToChannels(args.Value);
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    auditionModeState.PreviewValueUpdated -= OnAuditionModeStateChange;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    }
}
