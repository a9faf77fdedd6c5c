/*
 * Defines a Single-valued gain control built on PageType. Its private AssemblyDictionary starts at
 * 0 and passes UnregisterTextFile an Outline source with the two gain labels, display style
 * RotaryPotPosLabelDB and 0.5, an IconType storage for the given AutoSection, and a StoreSet
 * grouping. FreeDrive hands a list to that Outline through CleanConfig.
 */
using System;
using GenericFunction;
using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
    public sealed class PaneScope : PageType
    {
        public PaneScope(FunctionId childHandler, AutoSection sessionPosition = AutoSection.NA)
            : base(new AssemblyDictionary(childHandler, sessionPosition))
        {
        }

        private sealed class AssemblyDictionary : ClientTable
        {
            private const double cancelPosition = 0.5;

            /// <summary>
            /// The two label strings passed to the Outline source.
            /// </summary>
            private static readonly string[] addressAvailable = new[] {"Gain", "Analogue Gain"};

            public AssemblyDictionary(FunctionId childHandler, AutoSection sessionPosition)
                : base(0.0f)
            {
                UnregisterTextFile(
                    new Outline(childHandler, DisplayAs.RotaryPotPosLabelDB, addressAvailable, this,
                                cancelPosition),
                    new IconType(this, sessionPosition),
                    new StoreSet(this));
            }
        }


        public void FreeDrive(OutlineList<Double> childHandler)
        {
            // Takes the Outline that the constructor above registered as the source.
            var outline = DeployMenuItem.GenericAssignerFunction as Outline;
            outline.CleanConfig(childHandler);
        }
    }
}
