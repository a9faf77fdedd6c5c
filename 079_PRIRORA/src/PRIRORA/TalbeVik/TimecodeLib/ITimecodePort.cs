/*
 * Describes a timecode input identified by a uid and a name, with a current frame rate and a
 * settable source chosen among valid sources. TrySetFrameRate reports success as a bool. Events
 * notify listeners of incoming values, frame-rate changes, source changes and changes to whether
 * the last timecode was an MMC locate.
 */
using System;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.TimecodeLib;
using PRIRORA.TalbeVik.InputActionLib;

namespace PRIRORA.TalbeVik.TimecodeLib
{
    public interface ITimecodePort
    {
        int TimecodePortUid { get; }
        string TimecodePortName { get; }
        CFrameRate CurrentFrameRate { get; }
        bool LastTimecodeWasMmcLocate { get; }

        bool TrySetFrameRate(CFrameRate frameRate);

        event EventHandler<TimecodeInputEventArgs> NewTimecodeValueArrived;
        event EventHandler<TimecodeValueEventArgs> NewTimecodeValueWithFrameRateArrived;
        event EventHandler<CFrameRate> FrameRateChanged;
        event EventHandler<TimecodeSourceValueEventArgs> TimecodeSourceChanged;
        event EventHandler<BoolValueEventArgs> LastTimecodeWasMmcLocateChanged;

        eFrameRate FrameRatesAvailableInCurrentSource();

        TimecodeSourceNames ValidSources { get; }

        TimecodeSourceNames CurrentSource { get; set; }
    }
}
