/*
 * Delegate type for an init step that takes InitParameters and returns nothing.
 */
namespace PRIRORA.TalbeVik
{
    public delegate void InitElementImpl(InitParameters parameters);
}
