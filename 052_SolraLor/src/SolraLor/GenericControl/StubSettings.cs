/*
 * Defines a double-valued gain control on top of DiskLoader, created from a FunctionId or from its
 * four parts plus an AutoSection. DockingPaneToken starts at 0 and registers an Outline source
 * with the two gain labels and 0.5, an IconType storage for the section, and a StoreSet grouping.
 * FreeDrive forwards a list to that Outline's CleanConfig.
 */
using System;
using GenericFunction;
using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
    public sealed class StubSettings : DiskLoader
    {
        public StubSettings(FunctionId childHandler, AutoSection sessionPosition = AutoSection.NA)
            : base(new DockingPaneToken(childHandler, sessionPosition))
        {
        }
        /// <summary>
        /// Builds the FunctionId from the first four arguments and then uses the first constructor.
        /// </summary>
        public StubSettings(String childHandler, AssignerRegularity sessionPosition, Int32 idInstance, Int32 userDataAvailable, AutoSection containerInstance)
            : this(new FunctionId(childHandler, sessionPosition, idInstance, userDataAvailable), containerInstance)
        {
        }

        private sealed class DockingPaneToken : OutlineLoader
        {
            /// <summary>
            /// Passed as the last Outline argument.
            /// </summary>
            private const double cancelPosition = 0.5;

            private static readonly string[] addressAvailable = new[] { "Gain", "Analogue Gain" };

            public DockingPaneToken(FunctionId childHandler, AutoSection sessionPosition)
                : base(0)
            {
                UnregisterTextFile(new Outline(childHandler, DisplayAs.RotaryPotPosLabelDB, addressAvailable, this,
                                              cancelPosition),
                                  new IconType(this, sessionPosition),
                                  new StoreSet(this));
            }
        }
        public void FreeDrive(OutlineList<double> childHandler)
        {
            // Takes the Outline that DockingPaneToken registered as its source.
            var outline = DeployMenuItem.GenericAssignerFunction as Outline;
            outline.CleanConfig(childHandler);
        }
    }
}
