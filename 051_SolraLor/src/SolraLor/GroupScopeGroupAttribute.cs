/*
 * Abstract base whose explicit IGeneratesIntUids.GenerateNext always throws NotSupportedException,
 * whatever used-id set is passed.
 */
using PRIRORA.SolraLor;
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Runtime.CompilerServices;

namespace SolraLor {
	internal abstract class GroupScopeGroupAttribute : IGeneratesIntUids {
		int IGeneratesIntUids.GenerateNext(HashSet<int> usedIds) {
			throw new NotSupportedException();
		}
	}
}
