/*
 * Runs one WMI object query against the local root\cimv2 namespace and keeps its results both as
 * the raw collection and as a list of ManagementObject. The constructor only parses the query. Run
 * executes it synchronously, storing the collection, its count and the list, and Dispose releases
 * all three. Errors during Run are traced and leave whatever had been stored so far.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Management;

namespace PRIRORA.UtilsLib.Platform
{
   public class WmiQuery : IDisposable
   {
      /// <summary>
      /// Must be non-null whenever Run can fail, as the catch uses it directly.
      /// </summary>
      readonly TraceSource                  trace;
      private readonly ObjectQuery          m_Query;
      private          ManagementObjectSearcher m_ManagementObjectSearcher;
      private          ManagementObjectCollection     m_QueryResults;
      private          int                      numResults;
      private readonly List<ManagementObject>   m_ResultsList;
      private          bool                     m_Disposed;

      public WmiQuery(string queryString, TraceSource trace)
      {
         this.trace = trace;
         m_Query = new ObjectQuery(queryString);
         m_ResultsList = new List<ManagementObject>();
      }

      public int NumResults
      {
         get { return numResults; }
         private set { numResults = value; }
      }

      public ManagementObjectCollection Objects
      {
         get
         {
            // Null both when the query found nothing and before Run has stored any results.
            if (NumResults == 0) return null;
            return m_QueryResults;
         }
      }

      public List<ManagementObject> ResultsList { get { return m_ResultsList; } }

      public void Run()
      {
         try
         {
            var mgmtScope = new ManagementScope(@"\\.\ROOT\cimv2");
            m_ManagementObjectSearcher = new ManagementObjectSearcher(mgmtScope, m_Query);
            m_QueryResults = m_ManagementObjectSearcher.Get();

            NumResults = m_QueryResults.Count;
            // Each Run appends to the same list, so calling it twice lists earlier results again;
            // an item that is not a ManagementObject is added as null.
            if (NumResults != 0) foreach (var manObj in m_QueryResults) m_ResultsList.Add(manObj as ManagementObject);
         }
         catch (Exception e)
         {
            trace.TraceEvent(TraceEventType.Error, 0, "WmiQuery.Run() threw {0}", e);
         }
      }

      /// <summary>
      /// For debug purposes: Writes results to the standard output.
      /// </summary>
      public void ShowResultsToConsole()
      {
         Console.WriteLine("***********************************");
         // Prints each result in MOF text form between two separator lines; with no results only
         // the separators appear.
         if (NumResults != 0) foreach (ManagementBaseObject o in m_QueryResults) Console.WriteLine(o.GetText(TextFormat.Mof));
         Console.WriteLine("***********************************");
      }

      /// <summary>
      /// For debug purposes.
      /// </summary>
      /// <returns></returns>
      public override string ToString()
      {
         return m_Query.QueryString + " with " + NumResults + " results";
      }

      /// <summary>
      /// Taken from http://bytes.com/forum/thread260867.html
      /// </summary>
      /// <param name="canDisposeOfManagedObjects"></param>
      protected virtual void Dispose(bool canDisposeOfManagedObjects)
      {
         // The guard makes repeated Dispose calls do nothing; list items are disposed before the
         // collection and searcher that produced them.
         if (m_Disposed) return;
         if (canDisposeOfManagedObjects)
         {
            if (ResultsList != null) ResultsList.ForEach(t => t.Dispose());
            if (m_QueryResults != null) m_QueryResults.Dispose();
            if (m_ManagementObjectSearcher != null) m_ManagementObjectSearcher.Dispose();
         }
         m_Disposed = true;
      }

      /// <summary>
      /// Dispose WMI-related objects
      /// </summary>
      public void Dispose()
      {
         Dispose(true);
      }
   }
}
