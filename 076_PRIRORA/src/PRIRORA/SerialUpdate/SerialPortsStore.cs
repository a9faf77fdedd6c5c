/*
 * A list of SerialPort objects guarded by a lock on the list itself. Adding, removing or dropping
 * ports raises PortsChanged. The event is raised after the lock is released, so handlers run
 * outside it.
 */
using System;
using System.Collections.Generic;

namespace PRIRORA.SerialUpdate
{
    public class SerialPortsStore
    {
        private readonly List<SerialPort> serialPortList = new List<SerialPort>();

        public SerialPortsStore() { }

        /// <summary>
        /// Returns a copied array, so callers can enumerate it while other threads change the
        /// store.
        /// </summary>
        public SerialPort[] Ports { get { lock (serialPortList) { return serialPortList.ToArray(); } } }

        public void AddPort(SerialPort port)
        {
            lock (serialPortList)
            {
                serialPortList.Add(port);
            }
            OnPortsChanged();
        }

        public void RemovePort(SerialPort port)
        {
            lock (serialPortList)
            {
                serialPortList.Remove(port);
            }
            OnPortsChanged();
        }

        /// <summary>
        /// Returns early without raising PortsChanged when the list is already empty. Every port is
        /// disconnected while the lock is held.
        /// </summary>
        public void DropAllPorts()
        {

            lock (serialPortList)
            {
                if (serialPortList.Count == 0)
                    return;

                foreach (var port in serialPortList)
                {
                    port.Disconnect();
                }
                serialPortList.Clear();
            }
            OnPortsChanged();
        }
        public event EventHandler PortsChanged;
        private void OnPortsChanged()
        {
            // Copying the delegate first means a handler that unsubscribes between the null check
            // and the call cannot cause a null invocation.
            var handler = PortsChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }
    }
}
