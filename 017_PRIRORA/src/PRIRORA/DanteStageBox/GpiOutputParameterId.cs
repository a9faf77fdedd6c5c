/*
 * Lists a GPO's parameters: its state, mapped to GpoState and tagged SubjectToOwnership and
 * Snapshotted, plus VersionOne owner members mapped to ParameterId.Owner.
 */
using System.ComponentModel;
using PRIRORA.WelveZo;
using PRIRORA.DanteStageBox.Annotations;
using PRIRORA.IODevice.Behaviours;
using PRIRORA.WelveZo.Annotations;

namespace PRIRORA.DanteStageBox
{
    [OriginalStageBoxFeature]
    public enum GpiOutputParameterId
    {
        [ParameterId(ParameterId.GpoState)]
        [SubjectToOwnership]
        [Snapshotted]
        State = 0,

        /// <summary>
        /// OwnerName is read-only, while LocalOwnership is writable and snapshotted.
        /// </summary>
        [ParameterId(ParameterId.Owner)]
        [ReadOnly(true)]
        [VersionOneStageBoxFeature]
        OwnerName = 1,

        [ParameterId(ParameterId.Owner)]
        [ProvidesLocalOwnershipState]
        [VersionOneStageBoxFeature]
        [Snapshotted]
        LocalOwnership = 2,
    }
}
