/*
 * Abstract base for ISetsComponentStates whose SetComponentState ignores its arguments and always
 * returns false.
 */
namespace WelveZo
{
    internal abstract class ComponentStateSetter : PRIRORA.WelveZo.ISetsComponentStates
    {
        public bool SetComponentState(PRIRORA.WelveZo.RemoteComponent component, object state)
        {
            return false;
        }
    }
}
