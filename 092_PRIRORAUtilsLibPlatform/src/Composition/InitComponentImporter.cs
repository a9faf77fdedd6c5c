/*
 * Holds every TExport export that MEF supplies through ImportMany, and gives subclasses a hook
 * that runs once MEF reports the imports as satisfied.
 */
using System;
using System.Collections.Generic;

using System.ComponentModel.Composition;

namespace PRIRORA.UtilsLib.Platform.Composition
{
   /// <summary>
   /// Source: http://msdn.microsoft.com/en-us/library/ee155691.aspx
   /// </summary>
   /// <typeparam name="TExport"></typeparam>
   public class InitComponentImporter<TExport> : IDisposable, IPartImportsSatisfiedNotification
   {
      [ImportMany]
      IEnumerable<TExport> m_Imports;

      public InitComponentImporter()
      {
      }

      public IEnumerable<TExport> Components
      {
         get { return m_Imports; }
      }

      void IPartImportsSatisfiedNotification.OnImportsSatisfied()
      {
         HandleImportsSatisfied();
      }

      /// <summary>
      /// Subclasses override this to act on Components, which is already filled by the time MEF
      /// calls it.
      /// </summary>
      protected virtual void HandleImportsSatisfied()
      {
      }

      public void Dispose()
      {
         Dispose(true);
      }

      protected virtual void Dispose(bool canDisposeManagedResources)
      {
         if (canDisposeManagedResources)
         {
            // Dropping the reference makes Components return null afterward, as it also does
            // before composition.
            m_Imports = null;
         }
      }
   }
}
