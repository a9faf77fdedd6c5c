/*
 * Macro parameter that, when fired, requests OwnedByMe on each registered context not already
 * owned locally that it selects, including contexts owned by someone else. Selection follows the
 * same offline rule as the unowned variant, and otherwise depends on the local ownership state
 * alone. The base class makes the parameter read-only once no registered context is selected.
 */
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.TempestDante.IODevice.Ownership;
using PRIRORA.TempestDante.IODevice.Ownership.Control;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.UtilsLib;
using System;

namespace PRIRORA.TempestDante.IODevice.Ownership.Control
{
    public sealed class OwnOrTakeAllDomainsDeviceParameter : OwnershipMacroDeviceParameter
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OwnOrTakeAllDomainsDeviceParameter"/> class.
        /// </summary>
        /// <param name="context">A <see cref="ParameterContext"/> containing parameter information.</param>
        public OwnOrTakeAllDomainsDeviceParameter(ParameterContext context)
            : base(context)
        {
            PriroraAssert.Assert(context != null);

            Name = context.Name;
        }

        #endregion

        #region MacroDeviceParameter

        protected override bool ShouldConsider(IOwnershipContext ownershipContext)
        {
            // On an offline DanteDeviceDriver host, NotOwned contexts are also selected; online,
            // NotOwned is left alone by the switch below.
            if ((Host as DanteDeviceDriver) != null && ((Host as DanteDeviceDriver).IsOnline == false) && (ownershipContext.LocalOwnershipStateParameter.FormattedValue == OwnershipState.NotOwned))
            {
                return true;
            }

            // NotOwnable and OwnedBySomeoneElse are selected, while NotOwned and OwnedByMe are
            // not. An unknown value throws, and because the base class's read-only check also
            // calls this method, it throws there too.
            switch (ownershipContext.LocalOwnershipStateParameter.FormattedValue)
            {
                case OwnershipState.NotOwned:
                    return false;

                case OwnershipState.NotOwnable:
                case OwnershipState.OwnedBySomeoneElse:
                    return true;

                case OwnershipState.OwnedByMe:
                    return false;

                default:
                    throw new ArgumentOutOfRangeException();
            }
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
                return new OwnOrTakeAllDomainsDeviceParameter(context);
            }
        }

        #endregion
    }
}
