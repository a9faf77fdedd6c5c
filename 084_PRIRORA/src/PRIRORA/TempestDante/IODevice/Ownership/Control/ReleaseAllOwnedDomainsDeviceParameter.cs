/*
 * Macro parameter that, when fired, requests NotOwned on each registered context whose local state
 * is OwnedByMe. Through the base class it is read-only when at least one context is registered and
 * none is owned locally.
 */
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.TempestDante.IODevice.Ownership;
using PRIRORA.TempestDante.IODevice.Ownership.Control;
using PRIRORA.WelveZo.Ownership;

namespace PRIRORA.TempestDante.IODevice.Ownership.Control
{
    public sealed class ReleaseAllOwnedDomainsDeviceParameter : OwnershipMacroDeviceParameter
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ReleaseAllOwnedDomainsDeviceParameter"/> class.
        /// </summary>
        /// <param name="context">A <see cref="ParameterContext"/> containing parameter information.</param>
        public ReleaseAllOwnedDomainsDeviceParameter(ParameterContext context)
            : base(context)
        {
            Name = context.Name;
        }

        #endregion

        #region MacroDeviceParameter

        protected override bool ShouldConsider(IOwnershipContext ownershipContext)
        {
            return ownershipContext.LocalOwnershipStateParameter.FormattedValue == OwnershipState.OwnedByMe;
        }

        protected override void ModifyOwnership(IOwnershipContext ownershipContext)
        {
            // LocalOwnershipStateDeviceParameter converts NotOwned to Owner.None, which is the
            // value submitted to release the domain.
            ownershipContext.LocalOwnershipStateParameter.RequestSet(OwnershipState.NotOwned);
        }

        #endregion

        #region ParameterFactory

        /// <summary>
        /// Ignores behaviours and builds a new parameter from each context.
        /// </summary>
        public sealed class Factory : ParameterFactory
        {
            protected override DeviceParameter Build(ParameterContext context, object[] behaviours)
            {
                return new ReleaseAllOwnedDomainsDeviceParameter(context);
            }
        }

        #endregion
    }
}
