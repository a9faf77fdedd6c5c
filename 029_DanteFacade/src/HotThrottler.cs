/*
 * Tracks a heat level clamped to 0..1: each ShouldThrottle call cools it for idle time past a
 * delay, reports whether it was full, then heats it.
 */
using System;
namespace DanteFacade
{
    internal class HotThrottler : IThrottles
    {
        private double m_heatUpAmount;
        private ulong m_coolDownDelayMs;
        private double m_coolDownRate;
        private ulong m_prevTickCount;
        private double m_temp;

        public override bool ShouldThrottle()
        {
            ulong currentTickCount = Module1.GetTickCount64();
            ulong elapsedTicks = currentTickCount - m_prevTickCount;
            m_prevTickCount = currentTickCount;

            var delayMs = m_coolDownDelayMs;
            if (elapsedTicks > delayMs)
            {
                // Only time past the delay cools: delay 500 ms with 750 elapsed gives 0.25 s.
                var elapsedSeconds = (elapsedTicks - delayMs) * 0.001;

                m_temp = Math.Max(m_temp - m_coolDownRate * elapsedSeconds, 0.0);
            }

            var temp = m_temp;
            // Checked before heating, so the call reaching 1.0 still passes.
            var throttle = (temp >= 1.0);

            m_temp = Math.Min(m_heatUpAmount + temp, 1.0);

            return throttle;
        }

        public override void ResetState()
        {
            m_prevTickCount = 0;
            m_temp = 0.0;
        }
    }
}
