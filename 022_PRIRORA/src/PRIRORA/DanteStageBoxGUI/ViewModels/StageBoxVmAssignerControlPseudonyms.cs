/*
 * Ties stage box view models to device classifications. The attribute classes give each kind of
 * hardware parameter (analogue input and output, device, fan, GPI input and output, PSU,
 * temperature sensor) its own typed marker, which passes a control name and enum id to
 * AssignableControlAttribute. Two exported handlers build the 8 I/O or 16-input stage box view
 * model for a classification at a device index. The shared base then runs the component assigner
 * over it, adds it to RemoteDevicesViewModel only if that succeeds, and removes it again when the
 * index is cleared. A shared monitor is also exported with device regularity.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using PRIRORA.DanteStageBox;
using PRIRORA.IODevice.ClientControl;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.Severity;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.UIFramework.Assignment;

namespace PRIRORA.DanteStageBoxGUI.ViewModels
{
    /// <summary>
    /// Each constructor only narrows the enum type it accepts, so a property cannot be tagged with
    /// an id from the wrong device part.
    /// </summary>
    internal class AnalogueInputControlAttribute : AssignableControlAttribute
    {
        public AnalogueInputControlAttribute(string name, AnalogueInputParameterId parameterId) : base(name, parameterId) { }
    }

    internal class AnalogueOutputControlAttribute : AssignableControlAttribute
    {
        public AnalogueOutputControlAttribute(string name, AnalogueOutputParameterId parameterId) : base(name, parameterId) { }
    }

    internal class DeviceControlAttribute : AssignableControlAttribute
    {
        public DeviceControlAttribute(string name, DeviceParameterId parameterId) : base(name, parameterId) { }
    }

    internal sealed class FanControlAttribute : AssignableControlAttribute
    {
        public FanControlAttribute(string name, FanParameterId parameterId) : base(name, parameterId) { }
    }

    internal class GpiInputControlAttribute : AssignableControlAttribute
    {
        public GpiInputControlAttribute(string name, GpiInputParameterId parameterId) : base(name, parameterId) { }
    }

    internal class GpiOutputControlAttribute : AssignableControlAttribute
    {
        public GpiOutputControlAttribute(string name, GpiOutputParameterId parameterId) : base(name, parameterId) { }
    }

    internal sealed class PsuControlAttribute : AssignableControlAttribute
    {
        public PsuControlAttribute(string name, PsuParameterId parameterId) : base(name, parameterId) { }
    }

    internal sealed class TemperatureSensorControlAttribute : AssignableControlAttribute
    {
        public TemperatureSensorControlAttribute(string name, TemperatureSensorParameterId parameterId) : base(name, parameterId) { }
    }

    /// <summary>
    /// Subclasses only choose which StageBoxVm to build, because both overrides here are sealed and
    /// keep loading, adding and removal fixed in this base.
    /// </summary>
    internal abstract class StageBoxClassificationsHandler : ClassificationsHandler
    {
        protected StageBoxClassificationsHandler(RemoteDevicesViewModel remoteDevices) { m_remoteDevices = remoteDevices; }

        private readonly RemoteDevicesViewModel m_remoteDevices;

        private static readonly SeverityTraceSource s_source
            = SeverityTraceSource.Build<StageBoxClassificationsHandler>(true);

        protected abstract StageBoxVm CreateStageBox(int index);

        /// <summary>
        /// Returns false without touching the device list when creation yields null or loading
        /// throws, tracing the exception as an error rather than rethrowing it. On success the box
        /// is added only after the assigner and then the loader have been disposed at the end of
        /// the using blocks.
        /// </summary>
        public sealed override bool HandleClassificationAtIndex(Classification classification, int index)
        {
            StageBoxVm stageBoxVm = CreateStageBox(index);
            if (stageBoxVm == null)
                return false;

            try
            {
                using (Loader loader = new Loader(stageBoxVm, AssignerFunctionLocation.ExternalViewModel))
                using (ComponentAssigner assigner = new ComponentAssigner(loader))
                    assigner.AssignComponents();
            }
            catch (Exception ex)
            {
                s_source.TraceEvent(
                             TraceEventType.Error,
                             0,
                             "Failed to load stage box: {0}",
                             ex
                             );

                return false;
            }

            m_remoteDevices.AddStageBox(stageBoxVm);
            return true;
        }
        /// <summary>
        /// The bool from RemoveStageBox is dropped, so clearing an index with no matching box does
        /// nothing and reports nothing.
        /// </summary>
        public sealed override void ClearDeviceAtIndex(int index)
        {
            m_remoteDevices.RemoveStageBox(index);
        }
    }

    [Export(typeof(ClassificationsHandler))]
    [DeviceClassification("8 I/O Dante Stage Box", false)]
    internal class EightInOutStageBoxHandler : StageBoxClassificationsHandler
    {
        private static readonly SeverityTraceSource s_source = SeverityTraceSource.Build<EightInOutStageBoxHandler>(true);
        /// <summary>
        /// The Import requires the shared RemoteDevicesViewModel, so both handlers add to the same
        /// list instance.
        /// </summary>
        [ImportingConstructor]
        private EightInOutStageBoxHandler([Import(RequiredCreationPolicy = CreationPolicy.Shared)] RemoteDevicesViewModel rdViewModel)
        : base(rdViewModel)
        {
        }
        /// <summary>
        /// Any exception from building the view model is traced and turned into null, which the
        /// base treats as a failed classification.
        /// </summary>
        protected override StageBoxVm CreateStageBox(int index)
        {
            try
            {
                StageBoxVm stageBoxVm = new EightInOutStageBoxViewModel { Index = index };
                return stageBoxVm;
            }
            catch (Exception ex)
            {
                s_source.TraceEvent(
                              TraceEventType.Error,
                              0,
                              "Failed to create stage box VM: {0}",
                              ex
                              );
            }

            return null;
        }
    }

    [Export(typeof(ClassificationsHandler))]
    [DeviceClassification("16 In Dante Stage Box", false)]
    internal class SixteenInStageBoxHandler : StageBoxClassificationsHandler
    {
        private static readonly SeverityTraceSource s_source = SeverityTraceSource.Build<SixteenInStageBoxHandler>(true);
        [ImportingConstructor]
        private SixteenInStageBoxHandler([Import(RequiredCreationPolicy = CreationPolicy.Shared)] RemoteDevicesViewModel rdViewModel)
        : base(rdViewModel)
        {
        }
        /// <summary>
        /// Same pattern as the 8 I/O handler, but it builds a SixteenInStageBoxViewModel instead.
        /// </summary>
        protected override StageBoxVm CreateStageBox(int index)
        {
            try
            {
                StageBoxVm stageBoxVm = new SixteenInStageBoxViewModel { Index = index };
                return stageBoxVm;
            }
            catch (Exception ex)
            {
                s_source.TraceEvent(
                              TraceEventType.Error,
                              0,
                              "Failed to create stage box VM: {0}",
                              ex
                              );
            }

            return null;
        }
    }

    [Export(typeof(IndexedDeviceClassificationsMonitor))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal class StageBoxClassificationsMonitor : IndexedDeviceClassificationsMonitor
    {
        /// <summary>
        /// Uses the same ExternalViewModel function location as the Loader in
        /// HandleClassificationAtIndex.
        /// </summary>
        [ImportingConstructor]
        public StageBoxClassificationsMonitor() : base(
                AssignerRegularity.Device, AssignerFunctionLocation.ExternalViewModel) { }
    }

}
