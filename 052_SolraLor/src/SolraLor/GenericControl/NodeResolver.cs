/*
 * Holds three fixed settings and turns each Parameter into a FunctionId made from the parameter's
 * Name plus those settings. Disposal follows the usual pattern, but OrderDisk(bool) is empty here,
 * so disposing does nothing unless a subclass overrides it.
 */
using System;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
    public class NodeResolver : IDisposable
    {
        private readonly AssignerRegularity atomMoveMode;

        private readonly int displayUnitsRenew;

        private readonly int leftActiveProcesses;

        #region Constructors


        public NodeResolver(AssignerRegularity atomMoveMode, int displayUnitsRenew, int leftActiveProcesses)
        {
            this.atomMoveMode = atomMoveMode;
            this.displayUnitsRenew = displayUnitsRenew;
            this.leftActiveProcesses = leftActiveProcesses;
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Only the Name is read from the parameter, so two parameters with the same name get ids
        /// built from identical arguments.
        /// </summary>
        public FunctionId RebuildStore(Parameter routersMenuItemName)
        {
            return new FunctionId(routersMenuItemName.Name, atomMoveMode, displayUnitsRenew, leftActiveProcesses);
        }

        #region IDisposable Implementation

        /// <summary>
        /// The finalizer passes false so an override knows it runs during finalization.
        /// </summary>
        ~NodeResolver()
        {
            OrderDisk(false);
        }

        /// <summary>
        /// Explicit implementation, so callers must go through IDisposable, for example with using,
        /// to reach it.
        /// </summary>
        void IDisposable.Dispose()
        {
            OrderDisk(true);
        }

        protected virtual void OrderDisk(bool disposing)
        {
        }


        #endregion IDisposable Implementation

        #endregion Methods
    }
}
