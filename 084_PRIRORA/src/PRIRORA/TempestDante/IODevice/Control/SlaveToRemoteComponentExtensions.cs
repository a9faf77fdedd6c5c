/*
 * Extension methods that read a slave's last received remote state, or request a new one, through
 * its RemoteComponent; an absent component counts as failure instead of throwing.
 */
using PRIRORA.WelveZo;

namespace PRIRORA.TempestDante.IODevice.Control
{
	/// <summary>
	/// Provides conveniences on the remote value.
	/// </summary>
	public static class SlaveToRemoteComponentExtensions
	{
        public static bool GetCurrentNativeValue<T>(this ISlavedToRemoteComponent slave, out T result)
        {
            WelveZo.RemoteComponent component = slave.RemoteComponent;
            if (component != null)
            {
                return component.GetLastReceivedState<T>(out result);
            }

            // With no component, result gets T's default and false says nothing was read.
            result = default(T);
            return false;
        }

        public static bool SetValueInHost<T>(this ISlavedToRemoteComponent slave, T formattedValue)
	    {
            WelveZo.RemoteComponent component = slave.RemoteComponent;
            return component != null && component.RequestSetState(formattedValue);
        }
	}
}
