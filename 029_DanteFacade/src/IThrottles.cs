/*
 * Contract for throttlers: ShouldThrottle answers and updates state per call; ResetState clears
 * it.
 */
namespace DanteFacade
{
	abstract class IThrottles
	{
        public abstract bool ShouldThrottle();
        public abstract void ResetState();
    };
}
