/*
 * Gives IServerBootstrapComponent implementations a base class that traces their construction. It
 * also holds the extension methods that write that trace for both bootstrap interfaces to one
 * shared TraceSource.
 */
using System.Diagnostics;

namespace PRIRORA.UtilsLib.Platform.Composition
{
   /// <summary>
   /// Base class used when implementing an IServerBootstrapComponent implements TraceConstruction.
   /// </summary>
   public abstract class ServerBootstrapComponent : IServerBootstrapComponent
   {
      public void TraceConstruction()
      {
         this.TraceConstructionExtension();
      }

      protected ServerBootstrapComponent()
      {
         // Runs before the derived constructor body, yet GetType already reports the derived type,
         // so the trace names the concrete component.
         TraceConstruction();
      }
   }

   /// <summary>
   /// Extension method to the IServerBootstrapComponent 
   /// </summary>
   public static class ServerBootstrapComponentExtensions
   {
      /// <summary>
      /// The events written here are Verbose, so at the Information level set in code they are
      /// filtered out unless the switch level is raised.
      /// </summary>
      public static readonly TraceSource Trace = new TraceSource("PRIRORA.UtilsLib.Composition.ServerBootstrapComponent", SourceLevels.Information);

      // For IServerBootstrapComponent.
      public static void TraceConstructionExtension(this IServerBootstrapComponent serverBootstrapComponent)
      {
         Trace.TraceEvent(TraceEventType.Verbose, 0, $"IServerBootstrapComponent implemented by {serverBootstrapComponent.GetType()} now composing.");
      }

      // For IServerEarlyBootstrapComponent.
      public static void TraceConstructionExtension(this IServerEarlyBootstrapComponent serverBootstrapComponent)
      {
         Trace.TraceEvent(TraceEventType.Verbose, 0, $"IServerEarlyBootstrapComponent implemented by {serverBootstrapComponent.GetType()} now composing.");
      }
   }
}
