/*
 * Contract for a meter view that shows an on/off overload state.
 */
namespace PRIRORA.GUIFramework.Assigner.Meters
{
    public interface IHandlesMeterOverloadUpdates
    {
        void UpdateOverloadState(bool overloadState);
    }
}
