using System;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Groups;
using PRIRORA.NetworkTypes;

namespace SolraLor
{
   /// <summary>
   /// Base for label formats that supply no labels.
   /// </summary>
   internal abstract class BookmarkSettings : ILabelsFormat
   {
      #region Properties

      public string FormatLabel
      {
         // Callers always get an empty string and empty arrays, never null.
         get { return String.Empty; }
      }

      public string[] ComponentLabels
      {
         // A new empty array is made on each read, so changing it affects nothing.
         get { return new string[] { }; }
      }

      public string[] ComponentFullLabels
      {
         get { return new string[] { }; }
      }

      #endregion
   }
}
