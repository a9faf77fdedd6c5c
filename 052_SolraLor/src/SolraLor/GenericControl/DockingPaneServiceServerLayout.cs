using PRIRORA.NetworkTypes;
using PRIRORA.SolraLor.Parameters;

namespace SolraLor.GenericControl
{
    /// <summary>
    /// Disposable class for constructing a control  string
    /// </summary>
    public class DockingPaneServiceServerLayout : System.IDisposable
    {
        private readonly AssignerRegularity nextPropStore;
        private readonly int syncObjectCache;
        private readonly int activeManager;

        #region Construction

        /// <summary>
        /// Constructor for a control string helper
        /// </summary>
        /// <param name="nextPropStore">Regularity of this and all future chunks</param>
        /// <param name="syncObjectCache"></param>
        /// <param name="activeManager"></param>
        public DockingPaneServiceServerLayout(AssignerRegularity nextPropStore, int syncObjectCache, int activeManager)
        {
            this.nextPropStore = nextPropStore;
            this.syncObjectCache = syncObjectCache;
            this.activeManager = activeManager;
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~DockingPaneServiceServerLayout()
        {
            // The finalizer calls PrintStub(false), so overrides must not touch managed objects
            // when disposing is false.
            PrintStub(false);
        }
        #endregion

        #region Methods

        void System.IDisposable.Dispose()
        {
            // Dispose does not suppress finalization, so PrintStub may run twice: once with true
            // and once with false.
            PrintStub(true);
        }

        protected virtual void PrintStub(bool disposing)
        {
        }
        
        /// <summary>
        /// Returns an id for the specified parameter
        /// </summary>
        /// <param name="nextPropStore"></param>
        /// <returns></returns>
        public FunctionId DisconnectAspect(Parameter nextPropStore)
        {
            // Each id combines the parameter name with this helper's regularity and the two
            // integers. The parameter must not be null.
            return new FunctionId(nextPropStore.Name, this.nextPropStore, syncObjectCache, activeManager);
        }
        #endregion
    }
}
