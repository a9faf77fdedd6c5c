/*
 * Holds a serializable list of Connection objects in which Add refuses a second entry with the
 * same NetID. Lookups and removals match on NetID with a linear search, and enumeration yields the
 * list in its current order. The copy constructor builds a new list from the other database's
 * DeepClones results, so adding to or removing from one database leaves the other's list
 * unchanged.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using PRIRORA.UtilsLib;

namespace PRIRORA.SolraLor.Connections
{
    [DataContract]
    internal class ConnectionDatabase : IEnumerable<Connection>
    {
        #region Private fields
        /// <summary>
        /// Backing store for the data-contract property; entries keep insertion order, and Remove
        /// shifts later entries down by one.
        /// </summary>
        private List<Connection> connections;
        #endregion

        #region Constructors

        internal ConnectionDatabase()
        {
            Connections = new List<Connection>();
        }

        internal ConnectionDatabase(ConnectionDatabase other)
        {
            Connections = other.Connections.DeepClones().ToList();
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// DataMember on a private property lets the data-contract serializer write and restore the
        /// list even though callers cannot reach it.
        /// </summary>
        [DataMember]
        private List<Connection> Connections
        {
            get => connections;
            set => connections = value;
        }
        #endregion
        #region Indexers
        internal Connection this[ConnectionID connectionId]
        {
            get
            {
                // Find returns default(Connection) when no NetID matches, so callers must check
                // the result.
                return Connections.Find(HasId);
                bool HasId(Connection connection) => connection.NetID.Equals(connectionId);
            }
        }
        #endregion
        #region Public Methods
        public bool Add(Connection connection)
        {
            // On a duplicate NetID the list is left unchanged and false tells the caller nothing
            // was added.
            if (Connections.Any(HasSameId))
            {
                return false;
            }
            Connections.Add(connection);
            return true;
            bool HasSameId(Connection existing) => existing.NetID.Equals(connection.NetID);
        }

        public bool Remove(ConnectionID connectionId)
        {
            // FindIndex yields -1 when no entry matches; otherwise only the first matching entry
            // is removed.
            var index = Connections.FindIndex(HasId);
            if (index == -1)
            {
                return false;
            }
            try
            {
                Connections.RemoveAt(index);
                return true;
            }
            catch (System.ArgumentOutOfRangeException)
            {
                throw;
            }
            bool HasId(Connection connection) => connection.NetID.Equals(connectionId);
        }

        public IEnumerator<Connection> GetEnumerator()
        {
            return Connections.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion      
    }
}
