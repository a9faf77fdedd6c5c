/*
 * Collects per-application display states into one serializable message, keeping at most one entry
 * per application name when the list is filled through AddToDisplayList.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes.ApplicationViewControllerArgs
{
  [ProtoContract]
  [DataContract]
  public class ApplicationViewDisplayListValueEventArgs : ValueEventArgs
  {
    public ApplicationViewDisplayListValueEventArgs()
    {
      // Capacity is sized to the count of ScreenViewMenuRootItem values, one slot per possible
      // name.
      ApplicationViewDisplayList = new List<ApplicationViewDisplayValueEventArgs>(Enum.GetValues(typeof(ScreenViewMenuRootItem)).Length);
    }

    #region Public Props

    /// <summary>
    /// Contains all ApplicationViewDisplayValueEventArgs
    /// </summary>
    [DataMember]
    [ProtoMember(1)]
    public List<ApplicationViewDisplayValueEventArgs> ApplicationViewDisplayList { get; private set; }

    #endregion Public Props

    /// <summary>
    /// Removes the first entry with the same ApplicationName, then appends, so an update moves that
    /// application to the end of the list.
    /// </summary>
    public void AddToDisplayList(ApplicationViewDisplayValueEventArgs displayValue)
    {
      for (int i = 0; i < ApplicationViewDisplayList.Count; i++)
      {
        if (displayValue.ApplicationName == ApplicationViewDisplayList[i].ApplicationName)
        {
          ApplicationViewDisplayList.RemoveAt(i);
          break;
        }
      }

      ApplicationViewDisplayList.Add(displayValue);
    }
  }
}
