/*
 * Supplies one real value through OutlineList<double>, as a DiskLoader whose item is a nested
 * DiskSerializer built with a FunctionId from the constructor arguments. DiskSerializer registers
 * a floating-point, linear TreeNodeQueue with limited input validity. Each time UpdateHardware
 * runs it raises userDataInitialized after the base update, and InsertConnection returns the
 * current real value. SplitImage hands the item out as OutlineList<double>, the type
 * Outline.CleanConfig subscribes to. Handlers are added and removed without locks, by
 * compare-and-swap on the backing delegate.
 */
using System;
using System.Threading;
using GenericFunction;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
    public sealed class SymbolResolver : DiskLoader
    {
        #region Constructors


        public SymbolResolver(string buildHost, AssignerRegularity addDepth,
                        int resetChoice, int sessionPosition)
            : base(new DiskSerializer(new FunctionId(buildHost, addDepth, resetChoice, sessionPosition)))
        {
        }

        #endregion Constructors

        #region Properties

        public OutlineList<double> SplitImage
        {
            // Yields null if DeployMenuItem is not a DiskSerializer.
            get { return DeployMenuItem as DiskSerializer; }
        }

        #endregion Properties

        #region Nested Classes

        private sealed class DiskSerializer : OutlineLoader, OutlineList<double>
        {
            #region Events
            /// <summary>
            /// Names passed to the TreeNodeQueue; static, so every instance shares one array.
            /// </summary>
            private static readonly string[] ioQueuesUserName = {
                                                                      "GnOf",
                                                                      "Gain offset"
                                                                  };


            /// <summary>
            /// Backing delegate for userDataInitialized; it is changed only through CompareExchange
            /// in the accessors.
            /// </summary>
            private EventHandler onGainOffsetChanged;

            #endregion Events

            #region Constructors

            internal DiskSerializer(FunctionId usbId)
                : base(0)
            {
                UnregisterTextFile(new TreeNodeQueue(usbId, DisplayAs.FloatingPoint, ioQueuesUserName, this,
                                                false, ScaleType.Linear, Double.NaN,
                                                Double.NaN, 1d, DisplayUnits.Default),
                                    new ControlEventArgs(this), new StoreSet(this));
                ((AssignerFunction)GenericAssignerFunction).SetInputValidity(InputValidity.Limited, true);
            }

            #endregion Constructors

            #region Methods

            protected override void UpdateHardware()
            {
                base.UpdateHardware();
                // Raised after the base update, so handlers run only once that update has
                // finished.
                UnregisterResource();
            }


            #endregion Methods

            #region Properties

            public double InsertConnection
            {
                get { return ReducePartition.RealValue; }
            }


            #endregion Properties

            #region Events

            public event EventHandler userDataInitialized
            {
                add
                {
                    EventHandler handler = onGainOffsetChanged;
                    EventHandler assumed;

                    // Reads the current delegate, builds the combined one and stores it only if
                    // the field still holds what was read; if another thread changed it,
                    // CompareExchange returns the newer value and the loop retries, so two
                    // concurrent adds both survive.
                    do
                    {
                        assumed = handler;
                        var value2 = (EventHandler)Delegate.Combine(assumed, value);
                        handler = Interlocked.CompareExchange(ref onGainOffsetChanged, value2, assumed);
                    } while (handler != assumed);
                }

                remove
                {
                    EventHandler handler = onGainOffsetChanged;
                    EventHandler assumed;

                    do
                    {
                        assumed = handler;
                        // Delegate.Remove takes off the last matching entry, returns the list
                        // unchanged if value is absent, and yields null once the last handler is
                        // gone.
                        var value2 = (EventHandler)Delegate.Remove(assumed, value);
                        handler = Interlocked.CompareExchange(ref onGainOffsetChanged, value2, assumed);
                    } while (handler != assumed);
                }
            }

            private void UnregisterResource()
            {
                // Copies the field first so a concurrent remove between the null check and the
                // call cannot null it out; a handler removed after the copy still runs this once.
                EventHandler handler = onGainOffsetChanged;
                if (handler != null)
                    handler(this, EventArgs.Empty);
            }

            #endregion Events
        }

        #endregion Nested Classes
    }


}
