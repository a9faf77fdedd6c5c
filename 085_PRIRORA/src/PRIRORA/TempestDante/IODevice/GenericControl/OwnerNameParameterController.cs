/*
 * Parameter controller for owner-name text that refuses the FromFunction input processing mode and
 * leaves every other mode to the base class.
 */
using PRIRORA.SolraLor.GenericControl;

namespace PRIRORA.TempestDante.IODevice.GenericControl {
    public class OwnerNameParameterController : ParameterController<string>
    {

    public OwnerNameParameterController(OwnerNameGenericFunction function)
      : base(function)
    {
    }

    protected override bool MayEnterInputProcessingMode(InputProcessingMode inputProcessingMode)
    {
      if (inputProcessingMode == InputProcessingMode.FromFunction)
        return false;
      return base.MayEnterInputProcessingMode(inputProcessingMode);
    }
    }
}
