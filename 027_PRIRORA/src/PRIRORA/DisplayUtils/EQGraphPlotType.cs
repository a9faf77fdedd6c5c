/*
 * Chooses the EQ graph quantity to plot: level in db, or phase.
 */
namespace PRIRORA.DisplayUtils
{
    public enum EQGraphPlotType
    {
        db = 0,
        phase
    }
}
