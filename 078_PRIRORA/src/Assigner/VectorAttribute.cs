/*
 * Tracks the proxy controls (GroupSite) created for one connected subscriber and hands out their
 * integer handles. Each control sits in a list slot whose index plus DynamicBaseId is its handle,
 * and is also keyed by function hash in a dictionary. FindResource reuses or creates controls,
 * filling freed slots first. ExpireProxyControl finds a control through the dictionary or the
 * retire list and frees its slot. Invalidate disconnects everything and removes the diagnostic
 * commands that the constructor registers. All collection access goes through
 * _lockerSubscriberData.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.AssignerService;
using PRIRORA.AssignerLib;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;
using static PRIRORA.CmdInterp.ResultOutput;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.Assigner
{
   /// <summary>
   /// Instances of this class record information about the connection to the subscriber.
   /// </summary>
   class VectorAttribute
   {
      /// <summary>
      /// Set to null by Invalidate, at the same point that IsValid turns false.
      /// </summary>
      private AssignerServiceSubscriberInfo _subscriberInfo;
      private bool _isValid = true;
      /// <summary>
      /// Slot i holds the control whose handle is i + DynamicBaseId; a null slot has been expired
      /// and its index waits in _spareControlIndices.
      /// </summary>
      private readonly List<GroupSite> _theControlList = new List<GroupSite>();
      /// <summary>
      /// Holds list indices, not handles, of null slots in _theControlList; they are reused
      /// first-in first-out.
      /// </summary>
      private readonly Queue<int> _spareControlIndices = new Queue<int>();
      /// <summary>
      /// Keyed by FunctionId.HashU64, so each function has at most one current proxy control here.
      /// </summary>
      private readonly Dictionary<ulong, GroupSite> _controlDictionary = new Dictionary<ulong, GroupSite>();
      /// <summary>
      /// Holds controls displaced from the dictionary when FindResource sees a different select
      /// node; they keep their list slot and handle until expired.
      /// </summary>
      private readonly List<GroupSite> _retireList = new List<GroupSite>();
      /// <summary>
      /// Guards _theControlList, _spareControlIndices, _controlDictionary and _retireList together,
      /// since every operation updates more than one of them.
      /// </summary>
      private readonly object _lockerSubscriberData = new object();
      private static readonly SeverityTraceSource _trace = new SeverityTraceSource("AssignerSubscriberInfo");
      private readonly string _diagname;
      private readonly CmdLevel _topLevelLocation;
      private CmdLevel _location;
      /// <summary>
      /// Handles start here, so the control in list slot 0 has handle 101.
      /// </summary>
      public const int DynamicBaseId = 101;

      /// <summary>
      /// Registers the diagnostic command level immediately; it stays registered until Invalidate
      /// calls RemoveCmds.
      /// </summary>
      public VectorAttribute(AssignerServiceSubscriberInfo subscriberInfo, CmdLevel topLevelLocation)
      {
         _subscriberInfo = subscriberInfo;
         _diagname = subscriberInfo.ConnectionData.DiagName();
         _topLevelLocation = topLevelLocation;
         AddCmds(topLevelLocation);
      }

      public bool IsValid
      {
         get { return _isValid; }
      }

      public AssignerServiceSubscriberInfo SubscriberInfo
      {
         get { return _subscriberInfo; }
      }

      public void Invalidate()
      {
         // Controls are disconnected before the collections are cleared, because once cleared they
         // can no longer be reached.
         ReleaseAllProxyControls();

         lock (_lockerSubscriberData)
         {
            _controlDictionary.Clear();
            _theControlList.Clear();
            _retireList.Clear();
            _spareControlIndices.Clear();
         }

         _subscriberInfo = null;
         _isValid = false;

         RemoveCmds();
      }

      public GroupSite FindProxyControl(int proxyHandle)
      {
         lock (_lockerSubscriberData)
         {
            // Converts a handle to a list index, e.g. handle 103 gives index 2; any handle below
            // 101 gives a negative index and is rejected as out of range.
            int handle = proxyHandle - DynamicBaseId;
            if (handle >= 0 && handle < _theControlList.Count)
            {
               // A null slot means the control was expired and its index is waiting for reuse.
               if (_theControlList[handle] != null)
                  return _theControlList[handle];

               _trace.TraceEvent(TraceEventType.Error, 0, "FindProxyControl: Proxy control for subscriber {0} control handle {1} is null.",
                                 _subscriberInfo.DiagName, handle);
               return null;
            }

            _trace.TraceEvent(TraceEventType.Error, 0, "FindProxyControl: Proxy control handle for subscriber {0} is out or range at {1}.",
                              _subscriberInfo.DiagName, handle);
            return null;
         }
      }

      /// <summary>
      /// Use this method to find an existing proxy control, or create a new one to represent the function named in the argument.
      /// </summary>
      /// <param name="function">The function whose proxy control is required.</param>
      /// <param name="selectNode">The select node using this proxy control.</param>
      /// <param name="controlHandle">Control handle of the proxy control for the named function.</param>
      /// <returns>The proxy control for the named function.</returns>
      public GroupSite FindResource(FunctionId function, int selectNode, out int controlHandle)
      {
         lock (_lockerSubscriberData)
         {
            GroupSite go;

            _controlDictionary.TryGetValue(function.HashU64, out go);
            if (go != null)
            {
               // The same function is being used by a different select node: the old control goes
               // to the retire list, keeping its handle, and a new control with a new handle is
               // created below.
               if (go.SelectNode != selectNode)
               {
                  _trace.TraceEvent(TraceEventType.Information, 0, "DIFFERENT FHANDLE Reconnect to existing proxy control for subscriber {0} function {1}", _subscriberInfo.DiagName, function);
                  _controlDictionary.Remove(function.HashU64);
                  _retireList.Add(go);
               }
               else
               {
                  // The same select node is reconnecting, so the existing control is detached from
                  // its current function and returned with its original handle.
                  go.Disconnect();
                  if (_trace.Switch.ShouldTrace(TraceEventType.Information))
                     _trace.TraceEvent(TraceEventType.Information, 0, "Reconnect to existing proxy control for subscriber {0} function {1}", _subscriberInfo.DiagName, function);
                  controlHandle = go.NavigateDevice;
                  return go;
               }
            }

            bool usingSpareHandle = false;
            // Freed indices are reused before the list grows. Example: with 3 slots and no spare
            // index the handle is 3 + 101 = 104, while a spare index 1 gives handle 102.
            if (_spareControlIndices.Count == 0)
            {
               controlHandle = _theControlList.Count + DynamicBaseId;
            }
            else
            {
               controlHandle = _spareControlIndices.Dequeue() + DynamicBaseId;
               usingSpareHandle = true;
            }

            go = new GroupSite(function.Name, function.Regularity, function.Regular, function.Index, controlHandle, selectNode, this);

            // A reused index already has a slot to overwrite, while a new handle equals the
            // current count plus 101, so appending puts the control at the matching index.
            if (usingSpareHandle)
               _theControlList[controlHandle - VectorAttribute.DynamicBaseId] = go;
            else
               _theControlList.Add(go);

            // The key cannot already be present here: either the lookup found nothing or the old
            // entry was removed at the retire step.
            _controlDictionary.Add(function.HashU64, go);

            return go;
         }
      }

      /// <summary>
      /// Handles the ExpireProxyControl event. All call backs for this event have the caller function handle and select node
      /// necessary to identify the proxy control using the function. Usually, but not always, the same proxy control.
      /// </summary>
      /// <param name="callerFHandle">The function handle passed in the caller's call back arguments.</param>
      /// <param name="callerSelectNode">The select node passed in the caller's call back arguments.</param>
      /// <param name="fId">The function Id passed in the caller's call back arguments.</param>
      public void ExpireProxyControl(int callerFHandle, int callerSelectNode, FunctionId fId)
      {
         lock (_lockerSubscriberData)
         {
            bool moveFromRetire;
            // The dictionary entry counts only if both select node and handle match the caller;
            // otherwise the retire list is searched for a displaced control with those values.
            var proxyControl = GetControlFromId(fId, callerFHandle, callerSelectNode);
            proxyControl = GetProxyControlFromRetireList(callerFHandle, callerSelectNode, proxyControl, out moveFromRetire);

            if (proxyControl != null)
            {
               ExpireActiveProxyControl(fId, callerSelectNode, callerFHandle, proxyControl, moveFromRetire);
            }
            else
            {
               _trace.TraceEvent(TraceEventType.Error, 0, 
                  "ExpireProxyControl: Failed to find control for function ID {0} for subscriber {1} control handle {2} function handle {3}", 
                  fId, _diagname, callerFHandle, callerSelectNode);
            }
         }
      }

      private void ExpireActiveProxyControl(FunctionId fId, int callerSelectNode, int callerFHandle, GroupSite proxyControl, bool moveFromRetire)
      {
         proxyControl.Disconnect();

         // The slot is released only if it still holds this exact control, so an expiry can never
         // null out a control that has since taken over the same index.
         if (ReferenceEquals(_theControlList[proxyControl.NavigateDevice - DynamicBaseId], proxyControl))
         {
            _theControlList[proxyControl.NavigateDevice - DynamicBaseId] = null;
            _spareControlIndices.Enqueue(proxyControl.NavigateDevice - DynamicBaseId);
            // Only subscribers reporting callback version 4 or higher are sent the freed handle.
            if (_subscriberInfo.CallbackVersion() >= 4)
            {
               _subscriberInfo.BatchReturnExpiredFunctionHandle(proxyControl.SelectNode, proxyControl.NavigateDevice);
            }
            proxyControl.ExitMenuItem();
         }
         else
         {
            _trace.TraceEvent(TraceEventType.Error, 0, "ExpireProxyControl: Failed to find control ({0}) for expiry in control list for subscriber {1}.",
                              moveFromRetire ? "found in retire list" : "found in dictionary", _diagname);
         }
      }

      /// <summary>
      /// Searches the retire list only when the dictionary lookup found nothing, and removes any
      /// match so it cannot be expired twice.
      /// </summary>
      private GroupSite GetProxyControlFromRetireList(int callerFHandle, int callerSelectNode, GroupSite proxyControl, out bool moveFromRetire)
      {
         moveFromRetire = false;
         if (proxyControl == null)
         {
            proxyControl = _retireList.Find(e => e.SelectNode == callerSelectNode && e.NavigateDevice == callerFHandle);
            if (proxyControl != null)
            {
               _retireList.Remove(proxyControl);
               moveFromRetire = true;
            }
         }
         return proxyControl;
      }

      private GroupSite GetControlFromId(FunctionId fId, int callerFHandle, int callerSelectNode)
      {
         _controlDictionary.TryGetValue(fId.HashU64, out var proxyControl);

         if (proxyControl != null)
         {
            // A match removes the entry; a mismatch leaves the dictionary untouched and returns
            // null so the caller falls back to the retire list.
            if (proxyControl.SelectNode == callerSelectNode && proxyControl.NavigateDevice == callerFHandle)
               _controlDictionary.Remove(fId.HashU64);
            else
               proxyControl = null;
         }

         return proxyControl;
      }

      private void ReleaseAllProxyControls()
      {
         lock (_lockerSubscriberData)
         {
            // Null slots, left by expired controls, are skipped by the null-conditional calls.
            foreach (var control in _theControlList)
            {
               control?.Disconnect();
               control?.ExitMenuItem();
            }
         }
      }

      /// <summary>
      /// Finds control matching the filter.
      /// </summary>
      /// <param name="filter">
      /// Function that takes an IEnumerable of AssignableControl objects, selects which ones should remain, and returns them in an IEnumerable.
      /// </param>
      internal AssignableControl[] FindControls(Filter<AssignableControl> filter)
      {
         lock (_lockerSubscriberData)
         {
            // The sequence includes null slots, so a filter receives them too; ToArray runs inside
            // the lock, so the list is not enumerated after the lock is released.
            IEnumerable<AssignableControl> enumerable = _theControlList.AsEnumerable();
            return filter == null ? enumerable.ToArray() : filter(enumerable).ToArray();
         }
      }

      private void AddCmds(CmdLevel topLevelLocation)
      {
         // The level name joins the lower-cased endpoint machine name, the endpoint type's short
         // name and the instance id with underscores, prefixed by "Sub_".
         string stLocationName = "Sub_" + _subscriberInfo.ConnectionData.EndpointMachineName.ToLower() + "_" +
                                 _subscriberInfo.ConnectionData.EndpointType.ShortEnumName() + "_" +
                                 _subscriberInfo.ConnectionData.InstanceId;

         const string SubDiag = "Assigner subscriber diagnostics";

         _location = new CmdLevel(stLocationName, SubDiag);
         Cmd cmdSubShow = new Cmd("Show", "Show information on this subscriber", ShowSubscriberData);
         // Passes this instance so the command can list its proxy controls.
         Cmd cmdSubList = new SubscriberListSendableControlsCmd("LPCons", "[options] List proxy controls (case sensitive). Help for options.", null, this).Cmd;
         _location.AddCmd(cmdSubShow);
         _location.AddCmd(cmdSubList);
         topLevelLocation.AddCmd(_location);
      }

      private void RemoveCmds()
      {
         // Removes the level that AddCmds attached to the same top-level location.
         _topLevelLocation.RemoveCmd(_location);
      }

      private void ShowSubscriberData()
      {
         Console.WriteLine("Subscriber info for {0}", _diagname);
         Show(" ");
         Console.WriteLine();
      }

      internal void Show(string indentation)
      {
         int proxyControlDictionaryCount;
         int proxyCountTheControlList;
         int numProxyControlsInControlList;
         int spareControlIndicesCount;
         int retireListCount;

         // Counts are copied under the lock and printed afterwards, so console output never holds
         // the lock.
         lock (_lockerSubscriberData)
         {
            proxyControlDictionaryCount = _controlDictionary.Count;
            proxyCountTheControlList = _theControlList.Count;
            // Counts occupied slots; list length minus this value is the number of null slots.
            numProxyControlsInControlList = _theControlList.Count(f => f != null);
            spareControlIndicesCount = _spareControlIndices.Count;
            retireListCount = _retireList.Count;
         }

         Console.WriteLine("{0}Proxy control dictionary count [{1}]", indentation, proxyControlDictionaryCount);
         Console.WriteLine("{0}Proxy control list length [{1}]", indentation, proxyCountTheControlList);
         Console.WriteLine("{0}Proxy control list locations which have a control [{1}]", indentation, numProxyControlsInControlList);
         Console.WriteLine("{0}Spare proxy control index queue length [{1}]", indentation, spareControlIndicesCount);
         Console.WriteLine("{0}Retire list length [{1}]", indentation, retireListCount);
         Console.WriteLine("{0}Info on AssignerServiceSubscriberInfo:", indentation);
         _subscriberInfo.Show(indentation + "  ");

      }

      public override string ToString()
      {
         return _diagname + " Pctrls=" + _controlDictionary.Count + " ServiceInfo=" + _subscriberInfo;
      }
   }
}
