/*
 * Places plot points at the x given by a gate calculation's range position.
 */
using PRIRORA.DisplayUtils;

namespace PRIRORA.WpfCustomControls.PlotManipulation
{
   public class GateRangePlotPointProvider : DynPlotPointProvider
   {
      protected override double PickXPositionFromGraphCalc(DynGraphCalc calc)
      {
         var gateCalc = calc as GateDynGraphCalc;
         // Null or non-gate calculations put the point at x zero.
         if (gateCalc == null) return 0;
         return gateCalc.RangePosition;
      }
   }
}
