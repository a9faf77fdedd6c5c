/*
 * Holds a fixed regularity and regular pair. AddToCrossfadeCollection uses it in place of the
 * function's own assigner values when it registers a crossfade.
 */
#define BOOLCCG

#region Using Directives
using PRIRORA.NetworkTypes; 
#endregion

namespace PRIRORA.GenericFunctionLib
{
    public class SnapshotFilterArgs
    {
        #region Constructor

        /// <summary>
        /// Both values are set only here, because the properties have no setters.
        /// </summary>
        public SnapshotFilterArgs(AssignerRegularity regularity, int regular)
        {
            m_regularity = regularity;
            m_regular = regular;
        }

        #endregion  // Constructor

        #region Public Properties

        public AssignerRegularity Regularity
        {
            get
            {
                return m_regularity;
            }
        }

        public int Regular
        {
            get
            {
                return m_regular;
            }
        }

        #endregion  // Public Properties

        #region Private Members

        private AssignerRegularity m_regularity;
        private int m_regular;

        #endregion
    }
}
