/*
 * Builds a MEF composition container from the .dll and .exe files in the directory given by
 * ProcessUtil.ExecutableDirectory, then composes a new InitComponentImporter for the requested
 * type into it. The single-argument Run builds that container first, while the extension overload
 * takes a caller's container and returns it after composing. Composition errors are logged and
 * then rethrown. The two abstract base classes call TraceConstructionExtension from their
 * constructors. Defining TRACE keeps the TraceSource.TraceEvent calls compiled in, since those
 * calls are conditional on that symbol.
 */
#define TRACE

using System;
using System.Diagnostics;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Management;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.ComponentModel.Composition.ReflectionModel;
namespace PRIRORA.UtilsLib.Composition
{
    public static class BootstrapComposition
    {
        public static CompositionContainer Run<TComponent>(TraceSource traceSource)
        {
            return Run<TComponent>(BuildContainer(traceSource), traceSource);
        }

        public static CompositionContainer Run<TComponent>(this CompositionContainer container, TraceSource traceSource)
        {
            PriroraAssert.Assert(container != null);
            try
            {
                if (traceSource != null)
                    traceSource.TraceEvent(TraceEventType.Information, 0, string.Format("{0}.{1} calling ComposeParts on {2}", nameof(BootstrapComposition), nameof(Run), typeof(TComponent)));
                container.ComposeParts(new InitComponentImporter<TComponent>());
            }
            catch (CompositionException e)
            {
                // With no trace source, the error still surfaces on the console before being
                // rethrown.
                if (traceSource != null) traceSource.TraceEvent(TraceEventType.Error, 0, e.ToString());
                else Console.WriteLine(e.ToString());
                // A bare throw keeps the original stack trace for the caller.
                throw;
            }
            return container;
        }

        public static CompositionContainer BuildContainer(TraceSource traceSource)
        {
            var homedir = ProcessUtil.ExecutableDirectory;
            // Two catalogs are aggregated because each directory catalog takes only one search
            // pattern.
            var aggregateCatalog = new AggregateCatalog
            (
                new SafeDirectoryCatalog(homedir, "*.dll", traceSource),
                new SafeDirectoryCatalog(homedir, "*.exe", traceSource)
            );
            var cont = new CompositionContainer(aggregateCatalog);
            return cont;
        }
    }

    public abstract class ServerEarlyBootstrapComponent : IServerEarlyBootstrapComponent
    {
        protected ServerEarlyBootstrapComponent()
        {
            // This runs before the derived constructor body, so derived fields are not yet set.
            TraceConstruction();
        }
        public void TraceConstruction()
        {
            this.TraceConstructionExtension();
        }
    }

    public abstract class ServerBootstrapComponent : IServerBootstrapComponent
    {
        protected ServerBootstrapComponent()
        {
            TraceConstruction();
        }
        public void TraceConstruction()
        {
            this.TraceConstructionExtension();
        }
    }

    public interface IServerBootstrapComponent
    {
        void TraceConstruction();
    }

    public interface IServerEarlyBootstrapComponent
    {
        void TraceConstruction();
    }
}
