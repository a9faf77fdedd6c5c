/*
 * Reports whether the provider says the current thread is loading a project, making a route or
 * recalling a snapshot; a null provider gives false.
 */
namespace PRIRORA.SolraLor
{
  public static class ThreadContextProviderExtensions
  {
    public static bool IsOnAnyMonitoredThread(this IProvidesThreadContext threadContextProvider)
    {
      return threadContextProvider != null &&
             (threadContextProvider.IsOnProjectLoadingThread || threadContextProvider.IsOnRouteMakingThread ||
              threadContextProvider.IsOnSnapshotRecallThread);
    }
  }
}
