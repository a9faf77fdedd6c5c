/*
 * Keeps the single shared, MEF-exported list of stage box view models, which handlers add to and
 * remove from by index. The backing collection is exposed only through the read-only All wrapper.
 * Each change to it is locked and runs inside a delegate passed to UpdateUI.
 */
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.UIFramework;

namespace PRIRORA.DanteStageBoxGUI.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class RemoteDevicesViewModel : ViewModel
    {
        private readonly ObservableCollection<StageBoxVm> m_stageBoxes = new ObservableCollection<StageBoxVm>();

        [ImportingConstructor]
        private RemoteDevicesViewModel()
        {
            // Instance returns null until MEF has built this object.
            s_instance = this;
            All = new ReadOnlyObservableCollection<StageBoxVm>(m_stageBoxes);
        }
        private static RemoteDevicesViewModel s_instance;

        public static RemoteDevicesViewModel Instance
        {
            get { return s_instance; }
        }

        public ReadOnlyObservableCollection<StageBoxVm> All
        {
            get { return m_all; }
            private set { m_all = value; }
        }
        private ReadOnlyObservableCollection<StageBoxVm> m_all;

        internal void AddStageBox(StageBoxVm stageBox)
        {
            UpdateUI(() =>
            {
                lock (m_stageBoxes)
                    m_stageBoxes.Add(stageBox);
            });
        }
        /// <summary>
        /// Matches on StageBoxVm.Index. With duplicate indices only the first match is removed, and
        /// false means no box carried that index.
        /// </summary>
        internal bool RemoveStageBox(int index)
        {
            StageBoxVm result;
            // The lookup is locked, and the removal later runs locked inside UpdateUI.
            lock (m_stageBoxes)
                result = m_stageBoxes.FirstOrDefault(c => c.Index == index);
            if (result == null)
                return false;

            UpdateUI(() =>
            {
                lock (m_stageBoxes)
                    m_stageBoxes.Remove(result);
            });
            return true;
        }
    }
}
