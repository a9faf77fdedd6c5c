/*
 * Exposes name and label parameters, a refresh for each, registration and unregistration for label
 * changes, and label set or remove requests that return bool and take a failure action.
 */
using PRIRORA.TempestDante.IODevice.Control;
using System;

namespace PRIRORA.TempestDante.IODevice
{
    public interface INamed
    {
        StringDeviceParameter NameParameter { get; }
        StringDeviceParameter LabelParameter { get; }

        void RegisterForLabelChanges();

        void UnregisterForLabelChanges();

        void RefreshName();
        void RefreshLabel();

        bool RequestSetLabel(String newLabel, Action actionOnFailure);
        bool RequestRemoveLabel(Action actionOnFailure);
    }
}
