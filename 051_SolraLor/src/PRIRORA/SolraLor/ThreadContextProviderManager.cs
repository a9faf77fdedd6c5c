using System;

namespace PRIRORA.SolraLor
{
  /// <summary>
  /// Helper class for registering ThreadContextProviders
  ///
  /// Primarily intended to allow extensions to core types to be able to see when a route is being made;
  /// otherwise such extensions would have a dependency on PRIRORA.SolraLor which in turn includes ARemoteNames (making it impossible to use e.g. traps)
  /// </summary>
  public class ThreadContextProviderManager
  {
    /// <summary>
    /// Lazy creates the single instance on first access, with thread-safe initialization.
    /// </summary>
    private static readonly Lazy<ThreadContextProviderManager> s_instance = new Lazy<ThreadContextProviderManager>(() => new ThreadContextProviderManager());

    /// <summary>
    /// Accesses the singleton ThreadContextProviderManager
    /// </summary>
    public static ThreadContextProviderManager Instance
    {
      get { return s_instance.Value; }
    }

    private IProvidesThreadContext m_threadContextProvider;

    private ThreadContextProviderManager()
    {
    }

    /// <summary>
    /// Registers the given IProvidesThreadContext instance for providing thread context information.
    /// Will have no effect if a ThreadContextProvider is already registered.
    /// </summary>
    /// <param name="threadContextProvider"></param>
    public void RegisterThreadContextProvider(IProvidesThreadContext threadContextProvider)
    {
      // Only the first non-null registration takes effect; later calls are ignored, and
      // registering null leaves the slot open. The check and set are not under a lock.
      if (m_threadContextProvider == null)
        m_threadContextProvider = threadContextProvider;
    }

    /// <summary>
    /// Retrieves the current ThreadContextProvider
    /// </summary>
    public IProvidesThreadContext ThreadContextProvider
    {
      // Null until a provider is registered; callers must allow for that.
      get { return m_threadContextProvider; }
    }
  }
}
