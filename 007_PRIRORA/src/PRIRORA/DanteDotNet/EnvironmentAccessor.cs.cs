/*
 * Keeps a single EnvironmentAccessor holding one Environment, exported to MEF as a shared part.
 * Whether it is built by MEF through the importing constructor or by the Instance getter, the
 * constructor records itself in the static field. It throws if an instance already exists.
 */
using System;
using System.ComponentModel.Composition;

namespace PRIRORA.DanteDotNet
{
  [Export]
  [PartCreationPolicy(CreationPolicy.Shared)]
  public class EnvironmentAccessor
  {
    private static readonly object LockObj = new object();
    private static EnvironmentAccessor instance;
    private readonly Environment environment;

    [ImportingConstructor]
    private EnvironmentAccessor()
    {
      lock (LockObj)
      {
        if (instance != null) throw new InvalidOperationException(GetType() + " has already been initialised");

        instance = this;
      }

      environment = new Environment();
    }

    public static EnvironmentAccessor Instance
    {
      get
      {
        lock (LockObj)
        {
          // Monitor locks are reentrant, so the constructor can take LockObj again on this thread.
          return instance ?? new EnvironmentAccessor();
        }
      }
    }

    public Environment Environment => environment;
  }
}
