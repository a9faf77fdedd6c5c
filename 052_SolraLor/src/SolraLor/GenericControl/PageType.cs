/*
 * Implements a Single-valued counterpart of the decibel-range control: the public value type is
 * float, while the base still works in doubles. PageType.RemoveFile runs after the base SearchPath
 * step and gives ClientTable.SaveEmulator the Range of a FloatGainParameter CloseMethod, or null.
 * Setting SaveEmulator swaps the RangeChanged subscription and calls ResplitAllLinkedParameters,
 * which asks each ClientTable partner in an AddinLoader grouping to take the union of the group's
 * ranges, then retests this table's own bounds. Reads and callbacks cast ReducePartition.RealValue
 * down to Single.
 */
using System;
using System.Linq;
using GenericFunction;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
    public class PageType : ToolbarList<Single>
    {
        /// <summary>
        /// The ClientTable given to the base, kept so RemoveFile can assign its range.
        /// </summary>
        private readonly ClientTable addressAvailable;

        public PageType(ClientTable childHandler)
            : base(childHandler)
        {
            addressAvailable = childHandler;
        }

        protected override void SearchPath()
        {
            base.SearchPath();

            RemoveFile();
        }

        private void RemoveFile()
        {
            var toolbarSplit = CloseMethod as FloatGainParameter;

            // A CloseMethod that is not a FloatGainParameter, null included, clears the range and
            // detaches the old handler.
            addressAvailable.SaveEmulator = toolbarSplit != null ? toolbarSplit.Range : null;
        }

        public class ClientTable : StoreProvider, ConnectionTable<Single>, ClientSite
        {
            protected const Single firstLog = 0f;
            /// <summary>
            /// -100 and 100 are the fallback bounds for TestView; the base constructor receives the
            /// same limits written as double literals.
            /// </summary>
            private const Single colorInitialized = -100f;
            private const Single nextUrl = 100f;

            #region TabletManagerr Members

            /// <summary>
            /// One callback only, replaced by each ClearClient call and used by UpdateHardware.
            /// </summary>
            private Action<Single> rootKeywords;

            #endregion


            private IDecibelRange versionHandle;

            /// <summary>
            /// Only subclasses construct it; the float start value is wrapped in RealValueEventArgs
            /// for the base.
            /// </summary>
            protected ClientTable(Single childHandler = 0.0f)
                : base(new RealValueEventArgs(childHandler), -100d, 100d, Double.NaN, Double.NaN)
            {
            }


            public DialogCollection JoinAspect
            {
                get { return this; }
            }


            #region ClientSite Members

            private ClientConverter controller;

            ClientConverter ClientSite.DeleteMethod
            {
                get { return controller; }
                set { controller = value; }
            }

            #endregion

            #region TabletManagerr Members

            Single ConnectionTable<Single>.DisconnectActivity
            {
                // The stored real value is narrowed to Single, so callers see it rounded to float
                // precision.
                get { return (Single) ReducePartition.RealValue; }
            }

            void ConnectionTable<Single>.ExitStream(Single childHandler)
            {
                // The Single argument is widened when it is wrapped in RealValueEventArgs.
                ExitStream(new RealValueEventArgs(childHandler));
            }

            void ConnectionTable<Single>.ClearClient(Action<Single> childHandler)
            {
                rootKeywords = childHandler;
            }

            #endregion

            #region Range support

            public IDecibelRange SaveEmulator
            {
                get { return versionHandle; }
                // Only code in this assembly, such as PageType.RemoveFile, can assign the range.
                internal set
                {
                    // Remove the events from the old range, if it exists
                    if (versionHandle != null)
                    {
                        // Detaching before attaching keeps exactly one handler when the same range
                        // is assigned again; the recompute below still runs.
                        versionHandle.RangeChanged -= RangeChanged;
                        versionHandle = null;
                    }

                    // Save the new range
                    versionHandle = value;

                    // And attach the events to the new range
                    if (versionHandle != null)
                    {
                        versionHandle.RangeChanged += RangeChanged;
                    }

                    // Force an update of all the other linked values
                    ResplitAllLinkedParameters();
                }
            }


            /// <summary>
            /// The sender and event data are ignored; any change to the range triggers a full
            /// recompute.
            /// </summary>
            private void RangeChanged(Object childHandler, EventArgs sessionPosition)
            {
                // This RealGenericFunction's range has changed.
                // Need to update all of our linkage partners.
                ResplitAllLinkedParameters();
            }

            private void ResplitAllLinkedParameters()
            {
                // Update our mirroring partners
                var handler = GenericGrouping as AddinLoader;
                if (handler != null)
                {
                    // Partners are refreshed first; members that are not ClientTable are skipped,
                    // and without an AddinLoader grouping only the own-bounds retest runs.
                    foreach (var item in handler.CleanReference().OfType<ClientTable>())
                    {
                        item.CloseComponent();
                    }
                }

                // Retest the bounds of the RealParameter that we just changed
                var childHandler = SaveEmulator;
                if (childHandler != null)
                {
                    TestView(childHandler.LowerLimitDecibels, childHandler.UpperLimitDecibels);
                }
                else
                {
                    TestView(colorInitialized, nextUrl);
                }
            }

            /// <summary>
            /// Computes the widest span of all ClientTable members that have a range; for example,
            /// -40..6 and -80..0 give TestView(-80, 6).
            /// </summary>
            private void CloseComponent()
            {
                var handler = GenericGrouping as AddinLoader;
                if (handler != null)
                {
                    var sessionPosition = Single.MaxValue;
                    Single printView = Single.MinValue;
                    var ic = handler.NavigateActivator().OfType<ClientTable>().Select(ExitPackage).Where(AllocateStub);

                    foreach (var childHandler in ic)
                    {
                        if (childHandler.LowerLimitDecibels < sessionPosition)
                        {
                            // The limits are compared against float accumulators and narrowed with
                            // a cast when stored.
                            sessionPosition = (Single) childHandler.LowerLimitDecibels;
                        }
                        if (childHandler.UpperLimitDecibels > printView)
                        {
                            printView = (Single) childHandler.UpperLimitDecibels;
                        }
                    }
                    // Both sentinels still being in place means no member had a range, so the -100
                    // to 100 defaults apply.
                    if (sessionPosition.Equals(Single.MaxValue) || printView.Equals(Single.MinValue))
                    {
                        sessionPosition = colorInitialized;
                        printView = nextUrl;
                    }

                    TestView(sessionPosition, printView);
                }
            }

            protected override void UpdateHardware()
            {
                var handler = rootKeywords;
                if (handler != null)
                {
                    // Passes the current value, cast to Single, to the callback if one is
                    // registered.
                    handler((Single) ReducePartition.RealValue);
                }
            }

            private static IDecibelRange ExitPackage(ClientTable childHandler)
            {
                return childHandler.SaveEmulator;
            }

            private static bool AllocateStub(IDecibelRange childHandler)
            {
                return childHandler != null;
            }

            #endregion
        }
    }
}
