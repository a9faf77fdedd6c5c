/*
 * Extension methods that bind an assignable control through the shared assigner, at the given
 * location, to either the common no-function id or a function id built from the control's own id.
 */
using System;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.IODevice.ClientControl
{
    public static class AssignerControlExtensions
    {
        public static void AssignToNoFunction(this AssignableControl control,
                                              AssignerFunctionLocation functionLocation = AssignerFunctionLocation.Here)
        {
            Assigner.TheAssigner.AssignById(control, CommonFunctionIds.NoFunctionId, functionLocation);
        }

        public static void AssignToCorrespondingFunction(this AssignableControl control,
                                                         AssignerFunctionLocation functionLocation = AssignerFunctionLocation.Here)
        {
            ControlId id = control.Id;
            // Copies name, regularity, regular and index one for one, so the function id mirrors
            // the control id.
            FunctionId functionId = new FunctionId(id.Name, id.Regularity, id.Regular, id.Index);
            Assigner.TheAssigner.AssignById(control, functionId, functionLocation);
        }
    }
}
