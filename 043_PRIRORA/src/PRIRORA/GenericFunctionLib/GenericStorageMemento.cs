using System.Collections.Generic;
using System.Runtime.Serialization;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// Memento of all of the ShowfileStorageGenericStorages together as one memento.
    /// </summary>
    [DataContract]
    public class GenericStorageMemento : ProjectMemento
    {
        /// <summary>
        /// List of StorageFunctionValue pairs
        /// </summary>
        [DataMember]
        private List<FuncStore> m_funcList;

        /// <summary>
        /// Constructs the memento from a given storageList.
        /// </summary>
        /// <param name="storageList">List of ShowfileStorageGenericStorages to base this
        /// memento on.
        /// </param>
        public GenericStorageMemento(IEnumerable<ShowfileStorageGenericStorage> storageList)
        {
            // One entry per storage, in list order; a signature that appears twice is stored
            // twice.
            m_funcList = new List<FuncStore>();

            foreach (var fs in storageList)
            {
                var func = fs.GenericFunction;
                m_funcList.Add(new FuncStore
                    {
                        NameKey = func.GenericAssignerFunction.Id.SignatureString(),
                        FuncVal = func.CurrentUngroupedValue
                    });
            }
        }

        /// <summary>
        /// This function gets the funcVal ValueEventArgs for the associated function name.
        /// If the name is not found in the FuncStore list, null is returned.
        /// </summary>
        /// <param name="key">Name of desired function signature</param>
        /// <returns>VAlueEventArgs associated with the name or NULL if not found</returns>
        public ValueEventArgs GetVal(string key)
        {
            // Finds the first entry with that key by ordinal string equality; a null key matches
            // only an entry whose key is null.
            var ret = m_funcList.Find(fn => fn.NameKey == key);

            if (ret == null)
            {
                return null;
            }
            return ret.FuncVal;
        }

        /// <summary>
        /// Sets the value for the associated function name, if it is in the list.
        /// </summary>
        /// <param name="key">Name of the function signature</param>
        /// <param name="val">Value to set</param>
        /// <returns>True if the name was found</returns>
        public bool SetVal(string key, ValueEventArgs val)
        {
            var ret = m_funcList.Find(fn => fn.NameKey == key);
            if (ret != null)
            {
                // Changes the entry shared with the list, so the FuncList copy made later sees the
                // new value too.
                ret.FuncVal = val;
            }

            return ret != null;
        }

        /// <summary>
        /// Property to get the internal list of functions
        /// </summary>
        internal List<FuncStore> FuncList
        {
            get
            {
                // Copies only the list itself; the FuncStore entries are shared, so changing one
                // changes this memento.
                return new List<FuncStore>(m_funcList);
            }
        }
    }
}
