/*
 * Builds a MEF catalog from the top-level files of one folder that match a pattern, skipping
 * assemblies that fail to load instead of failing as a whole. The constructor loads each file as
 * an AssemblyCatalog, keeps in an inner AggregateCatalog those that contain parts, and traces each
 * skipped file. Parts then serves that inner catalog until disposal. A folder that cannot be
 * listed still throws, wrapped in InvalidOperationException.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;

namespace PRIRORA.UtilsLib.Platform.Composition
{
   public class SafeDirectoryCatalog : ComposablePartCatalog
   {
      public SafeDirectoryCatalog(string directory, string searchPattern = "*.dll", TraceSource traceSource = null)
      {
         this.traceSource = traceSource;
         IEnumerable<string> filePaths;
         try
         {
            // EnumerateFiles is lazy, so ToArray forces the listing here, inside the try, rather
            // than later in the loop.
            filePaths = Directory.EnumerateFiles(directory, searchPattern, SearchOption.TopDirectoryOnly).ToArray();
         }
         catch (Exception e)
         {
            throw new InvalidOperationException("Failed to create new " + typeof(SafeDirectoryCatalog), e);
         }

         m_AggregateCatalog = new AggregateCatalog();
         // Only the five caught load errors are skipped; any other exception from a file ends
         // construction.
         foreach (var filePath in filePaths)
            try
            {
               var assemblyCatalog = new AssemblyCatalog(filePath);
               // A file with no parts is not added, so assemblies without exports contribute
               // nothing to composition.
               if (assemblyCatalog.Parts.ToArray().Length > 0) m_AggregateCatalog.Catalogs.Add(assemblyCatalog);
            }
            catch (ReflectionTypeLoadException e)
            {
               TraceLoadFailure(e, filePath);
            }
            catch (BadImageFormatException e)
            {
               TraceLoadFailure(e, filePath);
            }
            catch (FileNotFoundException e)
            {
               TraceLoadFailure(e, filePath);
            }
            catch (FileLoadException e)
            {
               TraceLoadFailure(e, filePath);
            }
            catch (TypeLoadException e)
            {
               TraceLoadFailure(e, filePath);
            }
      }

      /// <summary>
      /// Without a trace source this overload writes nothing.
      /// </summary>
      private void TraceLoadFailure(Exception e, string filePath)
      {
         if (traceSource != null)
            traceSource.TraceEvent(TraceEventType.Warning, 0, "Caught exception loading {0}: {1}", filePath, e.Message);
      }

      /// <summary>
      /// Chosen over the general overload because the catch variable is statically a
      /// ReflectionTypeLoadException; it also lists each loader exception, indented, and falls back
      /// to Debug output when there is no trace source.
      /// </summary>
      private void TraceLoadFailure(ReflectionTypeLoadException e, string filePath)
      {
         if (traceSource != null)
            traceSource.TraceEvent(TraceEventType.Warning, 0, "Caught exception loading {0}: {1}", filePath, e.Message);
         else
            Debug.WriteLine(e.Message);

         if (traceSource != null)
            traceSource.TraceEvent(TraceEventType.Warning, 0, $"Loader exceptions are:");
         else
            Debug.WriteLine("Loader exceptions are:");

         Exception[] exceptions = e.LoaderExceptions;
         foreach (var x in exceptions)
         {
            if (traceSource != null)
               traceSource.TraceEvent(TraceEventType.Warning, 0, $"    " + x.Message);
            else
               Debug.WriteLine("    " + x.Message);
         }
      }

      public override IQueryable<ComposablePartDefinition> Parts
      {
         get
         {
            ThrowIfDisposed();
            return m_AggregateCatalog.Parts;
         }
      }

      protected override void Dispose(bool disposing)
      {
         try
         {
            // The flag makes a second Dispose a no-op, and base.Dispose runs in the finally even
            // if the inner dispose throws.
            if (disposing && !m_Disposed)
            {
               m_AggregateCatalog.Dispose();
               m_AggregateCatalog = null;
               m_Disposed = true;
            }
         }
         finally
         {
            base.Dispose(disposing);
         }
      }

      [DebuggerStepThrough]
      private void ThrowIfDisposed()
      {
         if (m_Disposed)
            throw new ObjectDisposedException(typeof(SafeDirectoryCatalog).ToString());
      }

      volatile bool             m_Disposed;
      AggregateCatalog          m_AggregateCatalog;
      private readonly TraceSource traceSource;
   }
}
