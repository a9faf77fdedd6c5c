/*
 * Abstract base that implements IGeneratesIntUids explicitly without supporting id generation at
 * all.
 */
using System;
using System.Collections.Generic;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Connections;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Hosts;
using PRIRORA.SolraLor.Networking.Diagnostics;
using PRIRORA.SolraLor.NetTableSwitch.Configuration;
using PRIRORA.SolraLor.Sessions;
using PRIRORA.SolraLor.UserMessaging;
using PRIRORA.SolraLor.WindowManagement;
using PRIRORA.Severity;
using PRIRORA.Utils;
using PRIRORA.Utils.Composition;

namespace SolraLor
{
    internal abstract class DiskEventArgsConditionInfo : IGeneratesIntUids
    {
        protected DiskEventArgsConditionInfo()
        {
        }
        /// <summary>
        /// Reachable only through an IGeneratesIntUids reference. Every call throws
        /// NotSupportedException without reading the set, so null or empty input changes nothing.
        /// </summary>
        int IGeneratesIntUids.GenerateNext(System.Collections.Generic.HashSet<int> activeManager) {
            throw new NotSupportedException();
        }
    }
}
