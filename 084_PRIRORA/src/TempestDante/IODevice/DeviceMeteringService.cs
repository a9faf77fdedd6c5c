/*
 * Keeps each metered component's meter slot parameter set to a slot number from a SlotRange sized
 * from the component count at construction. Whenever the range's numbers change or the provider
 * reports updated components, components with a non-null slot parameter are paired in order with
 * the current numbers and a set is requested for each pair. Dropping from the server detaches both
 * event handlers.
 */
using System.Collections.Generic;
using System.Linq;

using DanteFacade;

using PRIRORA.UtilsLib;
using PRIRORA.TempestDante.Metering;
using PRIRORA.TempestDante.IODevice;

namespace TempestDante.IODevice
{
  /// <summary>
  /// Provides metering services to DanteDeviceIO.
  /// </summary>
  class DeviceMeteringService : MeteringClient
  {
    private readonly IProvidesMeteredComponents ispcProvider;
    private readonly SlotRange slotRange;

    /// <summary>
    /// Constructor.
    /// </summary>
    public DeviceMeteringService(IProvidesMeteredComponents ispcProvider, DeviceId deviceId, PRIRORA.TempestDante.DanteChannelRanges channelRanges) : base(deviceId, channelRanges)
    {
      this.ispcProvider = ispcProvider;
      this.ispcProvider.MeteredComponentsUpdated += OnMeteredComponentsUpdated;

      // This count includes components whose slot parameter is null, and it is not recomputed when
      // the components are updated.
      System.Int32 slotNumber = ispcProvider.MeteredComponents.Count();
      slotRange = new SlotRange((uint)slotNumber);
      slotRange.NumbersChanged += OnSlotNumbersChanged;
    }

    public override SlotRange SlotRange
    {
      get { return slotRange; }
    }

    protected override void HandleDroppedFromServer()
    {
      base.HandleDroppedFromServer();

      slotRange.NumbersChanged -= OnSlotNumbersChanged;
      ispcProvider.MeteredComponentsUpdated -= OnMeteredComponentsUpdated;
    }

    /// <summary>
    /// Zip stops at the shorter sequence: with 3 parameters and 5 numbers, 3 requests are sent, and
    /// with 5 parameters and 3 numbers, the last 2 parameters get none.
    /// </summary>
    void RequestMeterSlots(IEnumerable<int> slotNumbers)
    {
      // Pair each component's meter slot parameter with a slot number.
      var assignments = ispcProvider.MeteredComponents
        .Select(component => component.MeterSlotParameter)
        .WhereNotNull()
        .Zip(slotNumbers, (parameter, number) => new { signalLevelParameter = parameter, slotNumber = number });

      foreach (var assignment in assignments)
        assignment.signalLevelParameter.RequestSet(assignment.slotNumber);
    }

    private void OnSlotNumbersChanged(object sender, System.EventArgs e)
    {
      RequestMeterSlots(slotRange.Numbers);
    }

    void OnMeteredComponentsUpdated(object sender, System.EventArgs e)
    {
      var numbers = slotRange.Numbers;
      RequestMeterSlots(numbers);
    }


  }
}
