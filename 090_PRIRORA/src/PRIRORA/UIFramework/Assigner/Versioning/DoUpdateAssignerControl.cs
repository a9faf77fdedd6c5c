using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.UIFramework.Assigner.Versioning
{
    /// <summary>
    /// The control an updater sends its update requests through; the progress its function
    /// displays goes to the updater's progress handler.
    /// </summary>
    public class DoUpdateAssignerControl : AssignerControl
    {
        private readonly IHandlesProgress progressHandler;

        public DoUpdateAssignerControl(string name, int index, IHandlesProgress progressHandler)
            : base(name, AssignerRegularity.PerAssigner, 0, index)
        {
            this.progressHandler = progressHandler;
        }

        public override void Display(ValueEventArgs e)
        {
            if (e is ProgressPopupValueEventArgs progressArgs) progressHandler.HandleProgress(progressArgs);
        }

        public override void Prepare(PrepareEventArgs e)
        {
        }
    }
}
