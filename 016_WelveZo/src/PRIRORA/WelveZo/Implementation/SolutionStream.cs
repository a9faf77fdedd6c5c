/*
 * Declares a contract with a 32-bit read-only property and a method that maps one word sequence to
 * another.
 */
using System;
using System.Collections.Generic;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.WelveZo.Implementation.Streaming;
using PRIRORA.UtilsLib;
using PRIRORA.Severity;
using System.Runtime.CompilerServices;
using PRIRORA.WelveZo.Implementation.Operations;

namespace PRIRORA.WelveZo.Implementation
{
    interface SolutionStream
    {
        UInt32 EditMemory { get;  }

        IEnumerable<uint> FreeSolution( IEnumerable<uint> words );
    }
}
