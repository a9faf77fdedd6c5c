/*
 * Signatures for reading flow counts and native flow handles by index.
 */
namespace DanteFacade.Routing
{
    internal unsafe delegate uint GetFlowHandleAtIndex(ushort index, dr_handle** handle);
    internal delegate ushort GetNumFlows();
}
