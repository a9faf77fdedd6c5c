/*
 * Collects show/hide selections per application into one serializable message, keeping one entry
 * per application name when the list is filled through AddToSelectList.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes.ApplicationViewControllerArgs
{
  [ProtoContract]
  [DataContract]
  public class ApplicationViewSelectListValueEventArgs : ValueEventArgs
  {
    public ApplicationViewSelectListValueEventArgs()
    {
      // Capacity equals the count of ScreenViewMenuRootItem values, one slot per possible name.
      ApplicationViewSelectList =
        new List<ApplicationViewSelectValueEventArgs>(Enum.GetValues(typeof(ScreenViewMenuRootItem)).Length);
    }

    #region Public Props

    /// <summary>
    /// Contains all ApplicationViewSelectValueEventArgs
    /// </summary>
    [DataMember]
    [ProtoMember(1)]
    public List<ApplicationViewSelectValueEventArgs> ApplicationViewSelectList { get; set; }

    #endregion Public Props

    /// <summary>
    /// Removes the first entry whose ApplicationName matches, then appends the new one, so repeated
    /// selections for one application leave only the latest, placed at the end.
    /// </summary>
    public void AddToSelectList(ApplicationViewSelectValueEventArgs displayValue)
    {
      for (int i = 0; i < ApplicationViewSelectList.Count; i++)
      {
        if (displayValue.ApplicationName == ApplicationViewSelectList[i].ApplicationName)
        {
          ApplicationViewSelectList.RemoveAt(i);
          break;
        }
      }

      ApplicationViewSelectList.Add(displayValue);
    }
  }
}
