/*
 * Binds a LocalOwnershipStateGenericFunction to an OwnershipState parameter through
 * BoolToEnumParameterController without adding behaviour of its own.
 */
using PRIRORA.IODevice.GenericControl;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.WelveZo.Ownership;

namespace PRIRORA.TempestDante.IODevice.GenericControl
{
    public class LocalOwnershipStateParameterController : BoolToEnumParameterController<OwnershipState>
    {
        public LocalOwnershipStateParameterController(LocalOwnershipStateGenericFunction function) :
            base(function)
        {
        }
    }
}
