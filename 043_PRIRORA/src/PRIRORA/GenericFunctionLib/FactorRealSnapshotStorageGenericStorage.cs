/*
 * Scales snapshot values geometrically, so equal fractions apply equal ratios rather than equal
 * differences.
 */
using System;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.GenericFunctionLib
{
  public class FactorRealSnapshotStorageGenericStorage : ScalableRealSnapshotStorageGenericStorage
  {
    public FactorRealSnapshotStorageGenericStorage(RealGenericFunction genericFunction, AutoSection autoSection, bool? dynamicallyAutomateValue = null) :
      base(genericFunction, autoSection, dynamicallyAutomateValue)
    { }

    /// <summary>Scales the value logarithmically between the start and end values.</summary>
    public override double ScaleValue(double originalStartValue, double originalEndValue, double scaleFraction = 1.0, double? newStartValue = null)
    {
      // For example, start 2, end 8, fraction 0.5 gives 2 × 4^0.5 = 4; passing newStartValue 3
      // gives 6 instead.
      return (newStartValue ?? originalStartValue) * Math.Pow(originalEndValue / originalStartValue, scaleFraction);
    }
  }
}
