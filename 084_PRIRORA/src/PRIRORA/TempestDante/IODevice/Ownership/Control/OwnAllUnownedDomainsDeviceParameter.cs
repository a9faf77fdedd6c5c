/*
 * Macro parameter that, when fired, requests OwnedByMe on each registered ownership context it
 * selects. A context is selected when its local state is NotOwnable, or when the host is an
 * offline DanteDeviceDriver and the state is NotOwned. The base class uses the same test to decide
 * when the parameter turns read-only.
 */
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.TempestDante.IODevice.Ownership;
using PRIRORA.TempestDante.IODevice.Ownership.Control;
using PRIRORA.WelveZo.Ownership;

namespace PRIRORA.TempestDante.IODevice.Ownership.Control
{
    public sealed class OwnAllUnownedDomainsDeviceParameter : OwnershipMacroDeviceParameter
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OwnAllUnownedDomainsDeviceParameter"/> class.
        /// </summary>
        /// <param name="context">A <see cref="ParameterContext"/> containing parameter information.</param>
        public OwnAllUnownedDomainsDeviceParameter(ParameterContext context)
            : base(context)
        {
            Name = context.Name;
        }

        #endregion

        #region MacroDeviceParameter

        protected override bool ShouldConsider(IOwnershipContext ownershipContext)
        {
            // Example: with the host offline and the state NotOwned this returns true; the same
            // NotOwned state on an online host, or on a host that is not a DanteDeviceDriver,
            // falls through and returns false.
            if ((Host as DanteDeviceDriver) != null && ((Host as DanteDeviceDriver).IsOnline == false) && (ownershipContext.LocalOwnershipStateParameter.FormattedValue == OwnershipState.NotOwned))
            {
                return true;
            }

            return ownershipContext.LocalOwnershipStateParameter.FormattedValue == OwnershipState.NotOwnable;
        }

        protected override void ModifyOwnership(IOwnershipContext ownershipContext)
        {
            ownershipContext.LocalOwnershipStateParameter.RequestSet(OwnershipState.OwnedByMe);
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
                return new OwnAllUnownedDomainsDeviceParameter(context);
            }
        }

        #endregion
    }
}
