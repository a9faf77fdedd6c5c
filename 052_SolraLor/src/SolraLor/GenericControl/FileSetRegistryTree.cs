/*
 * Declares two generic methods, each returning a sequence of some caller-chosen
 * DiskLayoutRegistryTree implementation.
 */
using System.Collections.Generic;

namespace SolraLor.GenericControl {
    public interface FileSetRegistryTree {
        IEnumerable<urlList> RebuildXmlFile<urlList>() where urlList: DiskLayoutRegistryTree;
        IEnumerable<urlList> SaveToolbox<urlList>() where urlList : DiskLayoutRegistryTree;
    } 
}
