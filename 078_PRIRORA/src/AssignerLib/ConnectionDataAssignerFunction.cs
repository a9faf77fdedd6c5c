/*
 * Wraps a connectivity-status function whose initial value is a fresh ConnectionDataValueEventArgs
 * and whose input and output are valid only online; incoming values are passed on to a
 * caller-supplied action.
 */
namespace PRIRORA.AssignerLib
    {
    using System;
    using NetworkTypes;

    public class ConnectionDataAssignerFunction : AssignerFunction
        {
        private readonly Action<ConnectionDataValueEventArgs> connectivityHandler;

        public ConnectionDataAssignerFunction(string name,
                                              AssignerRegularity regularity,
                                              int regular, int index,
                                              Action<ConnectionDataValueEventArgs>
                                                  connectivityAction)
            : base(name, regularity, regular, index, DisplayAs.ConnectivityStatus,
                   new ConnectionDataValueEventArgs(),
                   InputValidity.Online, OutputValidity.Online) {
            connectivityHandler = connectivityAction;
            }

        protected internal override void Input(ValueEventArgs e) {
            // Any other argument type, or a null action, is dropped without error.
            if(e is ConnectionDataValueEventArgs && connectivityHandler != null) {
                connectivityHandler(e as ConnectionDataValueEventArgs);
                }
            }
        }
    }
