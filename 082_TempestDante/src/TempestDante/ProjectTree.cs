/*
 * Holds a text value, is wired to an assigner function with user storage and no grouping, and
 * raises currentColor with the new text whenever the current value differs from the last one seen.
 */
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace TempestDante
{
    internal class ProjectTree : TextGenericFunction
    {
        private string syncObjectLength;

        public ProjectTree(FunctionId parentTimer, string categoryMap, string[] parentCategory) : base(new TextValueEventArgs(categoryMap), false)
        {
            // Seeds the last-seen value with the initial text, so an update carrying that same
            // text raises no event.
            this.syncObjectLength = categoryMap;

            base.SetFunctions(new TextGenericAssignerFunction(parentTimer, parentCategory, this),
                              new UserStorageGenericStorage(this),
                              new NoGenericGrouping(this));
        }

        public event System.EventHandler<string> currentColor;

        /// <summary>
        /// The cast yields null, and the load is skipped, when the storage is not a
        /// FileStorageGenericStorage.
        /// </summary>
        public void EditTreeNode() => (this.GenericStorage as FileStorageGenericStorage)?.ForceLoad();

        protected override void UpdateHardware()
        {
            string nextLength = this.CurrentTextValue.TxtValue;

            // Example: last seen "A", current "B" stores "B" and raises the event with "B"; a
            // further update with "B" raises nothing.
            if (nextLength != this.syncObjectLength)
            {
                this.syncObjectLength = nextLength;

                currentColor?.Invoke(this, nextLength);
            }
        }
    }
}
