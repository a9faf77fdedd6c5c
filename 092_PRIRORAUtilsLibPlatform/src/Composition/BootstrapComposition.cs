/*
 * Builds one process-wide MEF container over every .dll and .exe in the executable's folder. It
 * then composes an importer of TComponent against that container, so MEF creates every export of
 * that type. GetContainer creates the container under a lock on first use and hands the same
 * instance to each later call. ComposeImporter then composes a fresh InitComponentImporter against
 * it, logging and rethrowing composition errors.
 */
using System;

using System.Diagnostics;

using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;

namespace PRIRORA.UtilsLib.Platform.Composition
{
   /// <summary>
   /// See https://docs.microsoft.com/en-us/dotnet/framework/mef/ on what MEF is and does.
   /// </summary>
   public static class BootstrapComposition
   {
      public static void Run<TComponent>(TraceSource traceSource)
      {
         // The importer is neither kept nor returned; the point of the call is the construction of
         // the exports themselves.
         GetContainer(traceSource)
            .ComposeImporter<TComponent>(traceSource);
      }

      #region Private Member Functions

      private static CompositionContainer ComposeImporter<TExport>(this CompositionContainer container, TraceSource traceSource)
      {
         PriroraAssert.Assert(container != null);
         try
         {
            traceSource?.TraceEvent(TraceEventType.Information, 0, $"{nameof(BootstrapComposition)}.{nameof(Run)} calling ComposeParts on {typeof(TExport)}");
            container.ComposeParts(new InitComponentImporter<TExport>());
         }
         catch (CompositionException e)
         {
            if (traceSource != null)
               traceSource.TraceEvent(TraceEventType.Error, 0, e.ToString());
            else
               Console.WriteLine(e.ToString());
            // Rethrown unchanged after logging, so the caller still sees the failure with its
            // original stack.
            throw;
         }
         return container;
      }

      private static CompositionContainer GetContainer(TraceSource traceSource)
      {
         lock (sm_Lock)
         {
            if (sm_Container == null)
            {
               string executableFolderPath = PRIRORA.UtilsLib.ProcessUtil.ExecutableDirectory;
               var catalog = new AggregateCatalog(
                  new SafeDirectoryCatalog(executableFolderPath, "*.dll", traceSource)
                  , new SafeDirectoryCatalog(executableFolderPath, "*.exe", traceSource)
                  );

               sm_Container = new CompositionContainer(catalog);
            }
            return sm_Container;
         }
      }

      #endregion

      private static CompositionContainer sm_Container;
      private static readonly Object sm_Lock = new Object();
   }
}
