/*
 * Exposes an existing SampleRateStatus as an IHasSampleRate and diagnostic component. The
 * constructor subscribes to the status's change event, and each change is raised again with this
 * provider as sender and the same arguments. A null rate on the status is reported as
 * SampleRate.Invalid, and the title serves as both the system name and the user-friendly name.
 */
namespace PRIRORA.IODevice
{
    using System;

    using PRIRORA.NetworkTypes;

    /// <summary>
    /// Provides <see cref="IHasSampleRate"/> interface for an existing instance of <see cref="SampleRateStatus"/>.
    /// </summary>
    public sealed class SampleRateStatusProvider : IHasSampleRate, IDiagnosticComponent
    {
        private readonly string name;
        private readonly SampleRateStatus sampleRateStatus;

        public SampleRateStatusProvider(SampleRateStatus sampleRateStatus, string title)
        {
            this.name = title;
            this.sampleRateStatus = sampleRateStatus;
            // The subscription keeps this provider reachable for as long as the wrapped status is.
            this.sampleRateStatus.SampleRateChanged += OnForeignSampleRateChanged;
        }

        public event EventHandler<SampleRateEventArgs> SampleRateChanged;

        /*
         * IHasSampleRate
         */
        public SampleRate SampleRate => this.sampleRateStatus.SampleRate ?? SampleRate.Invalid;

        private void OnSampleRateChanged(SampleRateEventArgs args)
        {
            SampleRateChanged?.Invoke(this, args);
        }

        private void OnForeignSampleRateChanged(object sender, SampleRateEventArgs e)
        {
            OnSampleRateChanged(e);
        }

        /*
         * IDiagnosticComponent
         */
        public string SystemName => this.name;
        public string UserFriendlyName => this.name;
    }
}
