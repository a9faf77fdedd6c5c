/*
 * Maps a control's travel onto a meter scale in dB and back, using the label table of the
 * MeterDisplayType given at construction. A control position is normalised to 0..1 against the
 * stored min and max before MeterTableScale turns it into dB, and a dB value is turned into a fill
 * and stretched back over that range.
 */
using System;
using PRIRORA.NetworkTypes;
using PRIRORA.TalbeVik.Laws;

namespace PRIRORA.MeterSlotsLib
{
    public class MeterScaleLaw : ILaw
    {
        private readonly MeterDisplayType _windowId;
        private readonly double _minControlPos, _maxControlPos;

        public MeterScaleLaw(MeterDisplayType meterDisplayType, double minControlPos, double maxControlPos)
        {
            _windowId = meterDisplayType;
            _minControlPos = minControlPos;
            _maxControlPos = maxControlPos;
        }

        public double ControlToFunction(double controlPosition)
        {
            // With min 0 and max 200, position 50 passes 0.25 to GetDb.
            return MeterTableScale.GetDb((controlPosition - _minControlPos) / (_maxControlPos - _minControlPos), _windowId);
        }

        public double FunctionToControl(double functionValue)
        {
            var frac = MeterTableScale.GetMeterFill(functionValue, _windowId);
            return _minControlPos + frac * (_maxControlPos - _minControlPos);
        }

        public bool UseMe(PrepareEventArgs prepareEventArgs)
        {
            if (prepareEventArgs is RealPrepareEventArgs rp)
            {
                // The law applies only to real-valued prepares whose travel ends equal the table's
                // first and last labels exactly; every other prepare gets false.
                return rp.TravelMin.Equals(MeterTableScale.MinScaleVal(_windowId)) &&
                       rp.TravelMax.Equals(MeterTableScale.MaxScaleVal(_windowId));
            }

            return false;
        }
    }
}
