/*
 * Defines a double-valued "Achieved Gain" control, built from a name, a regularity and two
 * integers. Its BookmarkLoader starts at 100 when the process is on a console or pretending to be,
 * and at 0 otherwise, and registers a linear TreeNodeQueue source with NaN bounds and step 1.0, a
 * ControlEventArgs storage and a StoreSet grouping. ExtractToolbar reports the same console check.
 */
using System;
using GenericFunction;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace SolraLor.GenericControl
{
    public sealed class SolutionStream : DiskLoader
    {
        public SolutionStream(String childHandler, AssignerRegularity sessionPosition, Int32 idInstance, Int32 userDataAvailable)
            : base(new BookmarkLoader(new FunctionId(childHandler, sessionPosition, idInstance, userDataAvailable)))
        {
        }

        private class BookmarkLoader : OutlineLoader
        {
            /// <summary>
            /// Label strings given to the TreeNodeQueue source.
            /// </summary>
            private static readonly string[] addressAvailable = new[] {"AcGn", "Achieved Gain"};

            public BookmarkLoader(FunctionId childHandler)
                : base(LoadResource())
            {
                UnregisterTextFile(new TreeNodeQueue(childHandler, DisplayAs.RotaryPotPosLabelDB,
                    addressAvailable, this, false, ScaleType.Linear, double.NaN, double.NaN, 1.0),
                    new ControlEventArgs(this),
                    new StoreSet(this));
            }



            /// <summary>
            /// Runs as a static call while the base constructor arguments are evaluated; on a
            /// console it returns nextUrl, 100, and elsewhere 0.
            /// </summary>
            private static double LoadResource()
            {
                if (!CloneTextFile) return 0.0;

                return nextUrl;
            }
        }

        private static bool CloneTextFile
        {
            // True when ProcessUtil reports a real console or PretendOnAConsole is set.
            get { return ProcessUtil.IsOnAConsole || ProcessUtil.PretendOnAConsole; }
        }

        protected override bool ExtractToolbar
        {
            get
            {
                return CloneTextFile;
            }
        }
    }
}
