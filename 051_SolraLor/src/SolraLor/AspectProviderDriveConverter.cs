using System;
using System.Collections.Generic;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Connections;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Hosts;

namespace SolraLor {
    /// <summary>
    /// Unique id generator base that does not support generating ids.
    /// </summary>
    internal  abstract class AspectProviderDriveConverter :IGeneratesIntUids {
        protected AspectProviderDriveConverter() {
        }


        int IGeneratesIntUids.GenerateNext(HashSet<int> flowsGenerateNext) {
            // Id generation is not supported, so any call throws.
            throw new NotSupportedException();
        }
    }
}
