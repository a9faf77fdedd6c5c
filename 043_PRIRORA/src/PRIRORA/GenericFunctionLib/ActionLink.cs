/*
 * Pairs and unpairs assigner functions through IActionLinkable. LinkWith filters both sequences
 * with AllActionLinkable and zips them in order, pointing each pair's LinkedPartner at the other;
 * Unlink clears LinkedPartner on every linkable member.
 */
namespace PRIRORA.GenericFunctionLib
{
    using NetworkTypes;
    using System.Collections.Generic;
    using System.Linq;

    public static class ActionLink
    {
        public static void LinkWith(this IEnumerable<GenericAssignerFunction> leftFunctions, IEnumerable<GenericAssignerFunction> rightFunctions)
        {
            // Zip stops at the shorter sequence: with three linkable functions on the left and two
            // on the right, the third left one keeps its previous partner.
            foreach (var pair in leftFunctions.AllActionLinkable().Zip(rightFunctions.AllActionLinkable(), (l, r) => new { left = l, right = r }))
            {
                (pair.left as IActionLinkable).LinkedPartner = pair.right;
                (pair.right as IActionLinkable).LinkedPartner = pair.left;
            }
        }

        public static void Unlink(this IEnumerable<GenericAssignerFunction> assignerFunctions)
        {
            foreach (var af in assignerFunctions.AllActionLinkable())
            {
                (af as IActionLinkable).LinkedPartner = null;
            }
        }

        public static IEnumerable<GenericAssignerFunction> AllActionLinkable(this IEnumerable<GenericAssignerFunction> assignerFunctions)
        {
            return assignerFunctions.Where(f => f is IActionLinkable);
        }
    }
}
