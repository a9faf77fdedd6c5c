using System;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.TimecodeLib;
using PRIRORA.TalbeVik.InputActionLib;
using PRIRORA.TalbeVik.TimecodeLib;
using PRIRORA.UtilsLib;
using Xunit;

namespace NetworkIO.Tests.TalbeVik
{
    /// <summary>
    /// The TIMEman level, registered when the port manager singleton is made, run on typed input.
    /// </summary>
    [Collection("Console")]
    public class TimecodePortManagerTests
    {
        private class Port : ITimecodePort
        {
            public int TimecodePortUid { get; set; }
            public string TimecodePortName { get; set; }
            public CFrameRate CurrentFrameRate => CFrameRate.DefaultFrameRate;
            public bool LastTimecodeWasMmcLocate => false;
            public bool TrySetFrameRate(CFrameRate frameRate) => false;
            public event EventHandler<TimecodeInputEventArgs> NewTimecodeValueArrived;
            public event EventHandler<TimecodeValueEventArgs> NewTimecodeValueWithFrameRateArrived;
            public event EventHandler<CFrameRate> FrameRateChanged;
            public event EventHandler<TimecodeSourceValueEventArgs> TimecodeSourceChanged;
            public event EventHandler<BoolValueEventArgs> LastTimecodeWasMmcLocateChanged;
            public eFrameRate FrameRatesAvailableInCurrentSource() => eFrameRate.FPS25;
            public TimecodeSourceNames ValidSources => default(TimecodeSourceNames);
            public TimecodeSourceNames CurrentSource { get; set; }
        }

        [Fact]
        public void SetMakesTheTypedPortCurrentAndShowMarksIt()
        {
            TimecodePortManager manager = Singleton<TimecodePortManager>.Instance;
            int first = manager.RequestNewPortUid();
            int second = manager.RequestNewPortUid();
            manager.Add(new Port { TimecodePortUid = first, TimecodePortName = "First" });
            manager.Add(new Port { TimecodePortUid = second, TimecodePortName = "Second" });

            string output = TalbeVikLevelTests.Type("TIMEman Set " + second + "\nTIMEman Show\n");

            Assert.Contains("  Port \"First\" UID:" + first, output);
            Assert.Contains(" *Port \"Second\" UID:" + second, output);
            manager.Remove(first);
            manager.Remove(second);
        }
    }
}
