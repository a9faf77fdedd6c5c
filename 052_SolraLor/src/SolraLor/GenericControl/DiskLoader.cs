/*
 * Implements a double-valued level control whose nested OutlineLoader follows a decibel range and
 * keeps its bounds in step with linked controls. After the base SearchPath step,
 * DiskLoader.RemoveFile reads CloseMethod and, if it is a GainParameter, gives its Range to
 * OutlineLoader.SaveEmulator, otherwise null. Setting SaveEmulator moves the RangeChanged
 * subscription to the new range and calls ResplitAllLinkedParameters, which is also what every
 * later range change triggers. That method makes each OutlineLoader partner in an AddinLoader
 * grouping recompute the union of the group's ranges through CloseComponent, then calls TestView
 * with this loader's own limits or the -100 to 100 defaults.
 */
using System;
using System.Linq;
using GenericFunction;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
    public class DiskLoader : ToolbarList<double>
    {
        /// <summary>
        /// The same OutlineLoader that went to the base constructor, kept here so RemoveFile can
        /// set its range.
        /// </summary>
        private readonly OutlineLoader addressAvailable;

        public DiskLoader(OutlineLoader childHandler)
            : base(childHandler)
        {
            addressAvailable = childHandler;
        }

        protected override void SearchPath()
        {
            base.SearchPath();

            // Runs after the base step, so it sees CloseMethod as the base left it.
            RemoveFile();

        }

        private void RemoveFile()
        {
            var range = CloseMethod as GainParameter;

            // Any CloseMethod that is not a GainParameter, null included, clears the range, which
            // also detaches the previous RangeChanged handler.
            addressAvailable.SaveEmulator = range != null ? range.Range : null;
        }

        public class OutlineLoader : StoreProvider, ConnectionTable<double>, ClientSite
        {
            #region Internal defaults to set the default min/max/default values

            public const double firstLog = 0;
            /// <summary>
            /// colorInitialized and nextUrl are the fallback lower and upper bounds, -100 and 100,
            /// used in TestView calls and given to the base constructor.
            /// </summary>
            public const double colorInitialized = -100.0;
            public const double nextUrl = 100.0;

            #endregion

            #region ITablet Members

            /// <summary>
            /// Only subclasses can construct it; the start value is wrapped in RealValueEventArgs
            /// and sent with -100, 100 and two NaN arguments.
            /// </summary>
            protected OutlineLoader(double childHandler = 0)
                : base(new RealValueEventArgs(childHandler), colorInitialized, nextUrl, double.NaN, double.NaN)
            {
            }

            public DialogCollection JoinAspect
            {
                get { return this; }
            }

            #endregion

            /// <summary>
            /// The single callback stored by ClearClient and invoked by UpdateHardware; null means
            /// nobody is notified.
            /// </summary>
            private Action<double> rootKeywords;

            #region ClientSite Members

            private ClientConverter controller;

            ClientConverter ClientSite.DeleteMethod
            {
                get { return controller; }
                set { controller = value; }
            }

            #endregion

            #region TabletManagerr Members

            double ConnectionTable<double>.DisconnectActivity
            {
                // Reports the value currently held in ReducePartition.RealValue.
                get { return ReducePartition.RealValue; }
            }

            void ConnectionTable<double>.ExitStream(double childHandler)
            {
                // Wraps the new value in RealValueEventArgs and passes it to the inherited
                // ExitStream overload.
                ExitStream(new RealValueEventArgs(childHandler));
            }

            void ConnectionTable<double>.ClearClient(Action<double> childHandler)
            {
                rootKeywords = childHandler;
            }

            #endregion

            #region Deciber Range support

            private IDecibelRange versionHandle;

            public IDecibelRange SaveEmulator
            {
                get { return versionHandle; }
                // Only code in the same assembly can assign this, for example
                // DiskLoader.RemoveFile.
                internal set
                {
                    // Remove the events from the old range, if it exists
                    if (versionHandle != null)
                    {
                        // Unsubscribing before subscribing means that assigning the same range
                        // twice still leaves exactly one handler attached, and the recompute below
                        // runs either way.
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
            /// Both event arguments are ignored; any change to the followed range causes a full
            /// recompute.
            /// </summary>
            private void RangeChanged(Object childHandler, EventArgs sessionPosition)
            {
                // This DiskLoader's range has changed. 
                // Need to update all of our linkage partners.
                ResplitAllLinkedParameters();
            }

            private void ResplitAllLinkedParameters()
            {
                // Update our mirroring partners
                var handler = GenericGrouping as AddinLoader;
                if (handler != null)
                {
                    // Partners are refreshed before this loader's own bounds are retested; if the
                    // grouping is not an AddinLoader, only the own-bounds step runs, and members
                    // that are not OutlineLoader are skipped.
                    foreach (var item in handler.CleanReference().OfType<OutlineLoader>())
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
            /// Takes the lowest lower limit and the highest upper limit over all OutlineLoader
            /// members that have a range; for example, ranges -60..0 and -20..12 yield
            /// TestView(-60, 12).
            /// </summary>
            private void CloseComponent()
            {
                var handler = GenericGrouping as AddinLoader;
                if (handler != null)
                {
                    var sessionPosition = Double.MaxValue;
                    var printView = Double.MinValue;
                    // ExitPackage and AllocateStub are method groups that select each member's
                    // SaveEmulator and drop nulls.
                    var ic = handler.NavigateActivator().OfType<OutlineLoader>().Select(ExitPackage).Where(AllocateStub);

                    foreach (var childHandler in ic)
                    {
                        if (childHandler.LowerLimitDecibels < sessionPosition)
                        {
                            sessionPosition = childHandler.LowerLimitDecibels;
                        }
                        if (childHandler.UpperLimitDecibels > printView)
                        {
                            printView = childHandler.UpperLimitDecibels;
                        }
                    }
                    // If no member has a range, the loop never runs and both sentinels survive, so
                    // the -100 to 100 defaults are used instead.
                    if (sessionPosition.Equals(Double.MaxValue) || printView.Equals(Double.MinValue))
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
                    // Sends ReducePartition.RealValue to the registered callback; without one,
                    // nothing happens.
                    handler(ReducePartition.RealValue);
                }
            }

            private static IDecibelRange ExitPackage(OutlineLoader childHandler)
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
