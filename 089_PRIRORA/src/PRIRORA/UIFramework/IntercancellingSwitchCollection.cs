/*
 * Tracks switches addressed by integer index where at most one is on at a time; turning one on
 * turns the previously active one off.
 */
namespace PRIRORA.UIFramework
{
    public class IntercancellingSwitchCollection
    {
        /// <summary>
        /// -1 marks no active switch, so reading index -1 returns true whenever nothing is on, and
        /// setting index -1 to true acts like Reset.
        /// </summary>
        const int WhatNone = -1;
        private int m_Active = WhatNone;

        public bool this[int index]
        {
            get => m_Active == index;
            set
            {
                if (value)
                {
                    m_Active = index;
                }
                else
                {
                    // Turning off a switch that is not the active one leaves the active switch
                    // unchanged.
                    if (index == m_Active)
                        m_Active = WhatNone;
                }
            }
        }

        public void Reset()
        {
            m_Active = WhatNone;
        }
    }
}
