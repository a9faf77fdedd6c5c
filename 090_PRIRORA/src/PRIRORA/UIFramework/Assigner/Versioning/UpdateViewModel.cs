using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.UIFramework.Assigner.Versioning
{
    /// <summary>
    /// The version table of one or more updaters, one row per component, and the progress of the
    /// update running; an update of a row goes to the updater of that row's component type.
    /// </summary>
    public class UpdateViewModel : ViewModel, IHandlesProgress
    {
        private readonly Updater[] updaters;
        private bool updateInProgress;
        private int progressPercentage;
        private string message;

        public UpdateViewModel(params Updater[] updaters)
        {
            this.updaters = updaters;
            VersionDataTable = new VersionDataTable();
            foreach (Updater updater in updaters)
            {
                updater.ProgressHandler = this;
                updater.ConfigureAssignerControls();
                updater.VersionDataCache.DataChanged += OnVersionDataChanged;
            }

            FillTable();
        }

        public VersionDataTable VersionDataTable { get; }

        public bool UpdateInProgress
        {
            get { return updateInProgress; }
            private set { updateInProgress = value; OnPropertyChanged(nameof(UpdateInProgress)); }
        }

        public int ProgressPercentage
        {
            get { return progressPercentage; }
            private set { progressPercentage = value; OnPropertyChanged(nameof(ProgressPercentage)); }
        }

        public string Message
        {
            get { return message; }
            private set { message = value; OnPropertyChanged(nameof(Message)); }
        }

        public void DoUpdate(int rowIndex)
        {
            VersionedComponentSpecifier specifier = VersionDataTable.GetSpecifier(rowIndex);
            Type componentType = VersionDataTable.GetComponentType(specifier);
            foreach (Updater updater in updaters)
            {
                if (updater.VersionedComponentType == componentType)
                    updater.DoUpdate(specifier);
            }
        }

        public void HandleProgress(ProgressPopupValueEventArgs progressArgs)
        {
            UpdateUI(() =>
            {
                UpdateInProgress = progressArgs.UpdateInProgress;
                ProgressPercentage = progressArgs.PercentageProgress;
                Message = progressArgs.Message;
            });
        }

        private void OnVersionDataChanged(object sender, EventArgs e)
        {
            UpdateUI(FillTable);
        }

        private void FillTable()
        {
            VersionDataTable.Clear();
            foreach (Updater updater in updaters)
                updater.VersionDataCache.AddToTable(VersionDataTable);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (Updater updater in updaters)
                {
                    updater.VersionDataCache.DataChanged -= OnVersionDataChanged;
                    updater.Dispose();
                }
            }

            base.Dispose(disposing);
        }
    }
}
