/*
 * Builds and hosts the Assigner's WCF service for one assigner. The constructor wraps the assigner
 * in an AssignerService, chooses bindings, and hands both, with an optional dedicated
 * synchronisation context, to a managed singleton service before setting up protobuf
 * serialization. Open must be called afterwards to start the service.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Sockets;
using System.ServiceModel.Channels;
using PRIRORA.AssignerService;
using PRIRORA.NetworkServiceManagerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkUtils;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.AssignerLib
{
  public class AssignerServiceManager
  {
    public AssignerServiceManager(Assigner assigner, ComponentType componentType, bool createTcpEndpoint = false,
      bool createSyncronisationContext = false)
    {
      AssignerSyncronisationContext context = null;
      if (createSyncronisationContext)
      {
        // The context is passed on to the service rather than kept here, so this class never
        // disposes it.
        context = new AssignerSyncronisationContext($"WCF service thread on \"{componentType}\"");
      }

      try
      {
        // The cast throws if the assigner does not implement IAssignerLibSpecific, and that
        // exception lands in the catch below.
        assigner.Service = new AssignerService.AssignerService((IAssignerLibSpecific) assigner, componentType);
                var bindings = new List<Binding>()
                {
                    DefaultBindings.MakeLargeMessageNetPipeBinding()
                };

                // The named-pipe binding is always present; TCP is added only on request, so by
                // default only the pipe binding is used.
                if (createTcpEndpoint)
                {
                    bindings.Add(DefaultBindings.MakeLargeMessageTcpBinding());
                }

                service = new SplitSingletonManagedService<IAssignerService>(assigner.Service, bindings, context);
        service.IncludeExceptionDetailsInFaults();
        ConfigureProtoBuf();
      }
      catch (Exception error)
      {
        trace.TraceEvent(TraceEventType.Error, 0, "Failed to create AssignerService: {0}.", error);
        // Failures are logged and otherwise swallowed, unless the process is set to terminate on
        // unhandled exceptions, in which case the original exception is rethrown.
        if (ProcessUtil.UnhandledExceptionsTerminateProcess)
        {
          throw;
        }
      }
    }

    #region Parts

    private static readonly SeverityTraceSource trace =
      new SeverityTraceSource("AssignerServiceManager", SourceLevels.Warning);

    private readonly SplitSingletonManagedService<IAssignerService> service;

    #endregion

    #region Configure

        public void Open()
        {
            service.OpenService();
        }

        #endregion

        private void ConfigureProtoBuf()
        {
            // Extra types are added to the shared protobuf type model before the protobuf endpoint
            // behaviour is attached to the service.
            Singleton<ProtoBufTypeModelUtils>.Instance.IncludeExtraTypesInModel();
            service.AddOptionalEndpointBehaviour(new ProtoBuf.ServiceModel.ProtoEndpointBehavior());
        }
    }
}
