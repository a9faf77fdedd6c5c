/*
 * Each edit method looks the system id up in the dictionary and returns false when it is absent.
 * Otherwise it delegates to the matching LabellingSystem method and raises DataChanged once that
 * call has gone through. Registering a system only adds a new dictionary entry. ResetDataChanged
 * is the only place the flag is cleared, so callers reset it themselves after saving. Reads go
 * through TryGetLabellingSystem or the LabellingSystems array.
 */
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace PRIRORA.SolraLor.Labelling
{
    /// <summary>
    /// Holds labelling systems by id and sets DataChanged on every edit so callers can tell when to
    /// persist.
    /// </summary>
    public class LabellingDatabase : IHasMutableData
    {
        /// <summary>
        /// Logs at Information level and above, which includes the duplicate-registration warnings
        /// below.
        /// </summary>
        private static readonly SeverityTraceSource DebugTrace = new SeverityTraceSource("LabelsDatabase", SourceLevels.Information);

        public bool TryRegisterLabellingSystem(LabellingSystemId labellingSystemId)
        {
            // A duplicate id leaves the existing system untouched, logs a warning and returns
            // false without touching DataChanged.
            if (m_labellingSystemsById.ContainsKey(labellingSystemId))
            {
                DebugTrace.TraceEvent(TraceEventType.Warning, 0, labellingSystemId + " already registered.");
                return false;
            }

            m_labellingSystemsById[labellingSystemId] = new LabellingSystem(labellingSystemId);
            DataChanged = true;

            return true;
        }

        public bool TryGetLabellingSystem(LabellingSystemId labellingSystemId, out LabellingSystem labellingSystem)
        {
            // Changes made through the returned object rather than through this class's methods do
            // not set DataChanged.
            return m_labellingSystemsById.TryGetValue(labellingSystemId, out labellingSystem);
        }


        public bool UpdateLabel(LabellingSystemId systemId, Label label)
        {
            LabellingSystem labellingSystem;
            if (!m_labellingSystemsById.TryGetValue(systemId, out labellingSystem))
            {
                return false;
            }

            // Updating a label sets DataChanged.
            labellingSystem.UpdateLabel(label);
            // The flag is raised whenever the system exists, whether or not the label's content
            // actually differed.
            DataChanged = true;
            return true;
        }

        public bool TryDeregisterLabel(LabellingSystemId systemId, UInt16 labelId)
        {
            LabellingSystem labellingSystem;
            if (!m_labellingSystemsById.TryGetValue(systemId, out labellingSystem))
            {
                return false;
            }

            // Removing a label sets DataChanged when it succeeds.
            if (labellingSystem.TryDeregisterLabel(labelId))
            {
                // The assignment both raises the flag and yields true as the return value.
                return DataChanged = true;
            }
            return false;
        }

        public bool TryRegisterLabelAssociation(LabellingSystemId systemId, LabelAssociation labelAssociation)
        {
            LabellingSystem labellingSystem;
            if (!m_labellingSystemsById.TryGetValue(systemId, out labellingSystem))
            {
                return false;
            }

            // If the system rejects the association, false is returned and DataChanged keeps its
            // previous value.
            if (!labellingSystem.TryRegisterLabelAssociation(labelAssociation))
            {
                return false;
            }

            DataChanged = true;
            return true;
        }

        public bool TryUpdateLabelAssociation(
            LabellingSystemId systemId, Address associatedAddress, UInt16 newLabelId)
        {
            LabellingSystem labellingSystem;
            if (!m_labellingSystemsById.TryGetValue(systemId, out labellingSystem))
            {
                return false;
            }

            if (!labellingSystem.TryUpdateLabelAssociation(associatedAddress, newLabelId))
            {
                return false;
            }

            DataChanged = true;
            return true;
        }

        public bool TryDeregisterLabelAssociation(LabellingSystemId systemId, Address associatedAddress)
        {
            LabellingSystem labellingSystem;
            // Because of the short-circuit, deregistration is attempted only when the system
            // exists.
            if (m_labellingSystemsById.TryGetValue(systemId, out labellingSystem) &&
                labellingSystem.TryDeregisterLabelAssociation(associatedAddress))
            {
                return DataChanged = true;
            }
            return false;
        }

        /// <summary>
        /// Builds a fresh snapshot array on each read. Later registrations do not appear in it, and
        /// its order follows dictionary enumeration.
        /// </summary>
        public LabellingSystem[] LabellingSystems { get { return m_labellingSystemsById.Values.ToArray(); } }

        private readonly Dictionary<LabellingSystemId, LabellingSystem> m_labellingSystemsById =
            new Dictionary<LabellingSystemId, LabellingSystem>();

        /// <summary>
        /// Once set it stays true across further edits until ResetDataChanged is called.
        /// </summary>
        public bool DataChanged { get; private set; }

        public void ResetDataChanged()
        {
            DataChanged = false;
        }
    }
}
