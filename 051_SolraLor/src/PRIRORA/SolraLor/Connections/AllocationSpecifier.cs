/*
 * Holds one Connection paired with one Signals value; both are set once in the constructor and
 * exposed only through read-only getters, so an instance never changes.
 */
namespace PRIRORA.SolraLor.Connections {
    public class AllocationSpecifier {
        private readonly Connection _connection;
        private readonly Signals _signal;
        public AllocationSpecifier(Connection connection, Signals signal) {
            _connection = connection;
            _signal = signal;
        }
        public Connection Connection {
            get {
                return _connection;
            }
        }
        public Signals Signal {
            get {
                return _signal;
            }
        }
    }
}
