/*
 * Hands out the FunctionId of shared read-only functions, creating each function the first time
 * its key is requested and reusing it afterwards. There are four separate caches: display text,
 * legends, integers and single-colour LEDs. Each cache has its own lock, so the lookup-then-create
 * step cannot make two functions for one key under concurrent calls. Display, integer and LED
 * functions are stored in dictionaries keyed by their inputs, while legends are tracked only as a
 * set of ids.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerGroups
{
    /// <summary>
    /// A class used for storing common functions that can be created as needed.
    /// </summary>
    [PublicAPI]
    public static class CommonFunctionStore
    {
        /// <summary>
        /// Keyed by displayString followed directly by altDisplayString (null treated as empty),
        /// together with the colour.
        /// </summary>
        private static readonly Dictionary<Tuple<string, LedColourType>, DisplayFunction> displayFunctions = new Dictionary<Tuple<string, LedColourType>, DisplayFunction>();
        /// <summary>
        /// Holds the legend ids already created; the legend functions themselves are not stored
        /// here.
        /// </summary>
        private static readonly HashSet<FunctionId> legendFunctionIds = new HashSet<FunctionId>();
        private static readonly Dictionary<Tuple<int, LedColourType>, ReadonlyIntAssignerFunction> intFunctions = new Dictionary<Tuple<int, LedColourType>, ReadonlyIntAssignerFunction>();
        private static readonly Dictionary<LedColourType, ReadonlyLedAssignerFunction> ledFunctions = new Dictionary<LedColourType, ReadonlyLedAssignerFunction>();

        /// <summary>
        /// One lock per cache, so callers of different getters never block each other.
        /// </summary>
        private static readonly object displayLock = new object();
        private static readonly object legendLock = new object();
        private static readonly object intLock = new object();
        private static readonly object ledLock = new object();

        /// <summary>
        /// Returns the id of a display function for this text and colour, building it on first
        /// request. Its name is "Display.{colour}.{displayString}", so the alternate string does
        /// not appear in the name.
        /// </summary>
        public static FunctionId GetDisplayFunctionId(string displayString, LedColourType displayColour = LedColourType.Off, string altDisplayString = null)
        {
            DisplayFunction displayFunction;
            var lookup = new Tuple<string, LedColourType>(displayString + (altDisplayString ?? string.Empty), displayColour);
            lock (displayLock)
            {
                if (!displayFunctions.TryGetValue(lookup, out displayFunction))
                {
                    displayFunction = new DisplayFunction($"Display.{displayColour}.{displayString}",
                        AssignerRegularity.Unknown, 0, 0, displayString, altDisplayString, displayColour);
                    displayFunctions.Add(lookup, displayFunction);
                }
            }

            return displayFunction.Id;
        }


        /// <summary>
        /// The legend id is built as "Legend.{location}.{name}" with the original function's
        /// regularity, regular and index. It is returned whether or not a function gets created.
        /// </summary>
        public static FunctionId GetLegendFunctionId(string originalFunctionName, AssignerRegularity originalFunctionRegularity, int originalFunctionRegular, int originalFunctionIndex, AssignerFunctionLocation originalFunctionLocation, bool createFunctionIfMissing = true)
        {
            FunctionId legendFunctionId = new FunctionId($"Legend.{originalFunctionLocation}.{originalFunctionName}", originalFunctionRegularity, originalFunctionRegular, originalFunctionIndex);

            lock (legendLock)
            {
                // The && short-circuits, so with createFunctionIfMissing false the set is left
                // untouched. HashSet.Add returns false for an id already present, so a
                // LegendFunction is constructed at most once per id; the instance is not kept
                // here.
                if (createFunctionIfMissing && legendFunctionIds.Add(legendFunctionId))
                {
                    new LegendFunction(legendFunctionId, originalFunctionName, originalFunctionLocation);
                }
            }

            return legendFunctionId;
        }


        /// <summary>
        /// Caches one read-only integer function per value and colour pair. Its name is "Integer."
        /// followed by the colour and then the value.
        /// </summary>
        public static FunctionId GetIntFunctionId(int integerValue, LedColourType displayColour = LedColourType.Off)
        {
            ReadonlyIntAssignerFunction intFunction;
            var lookup = new Tuple<int, LedColourType>(integerValue, displayColour);
            lock (intLock)
            {
                if (!intFunctions.TryGetValue(lookup, out intFunction))
                {
                    intFunction = new ReadonlyIntAssignerFunction($"Integer.{displayColour}{integerValue}",
                        AssignerRegularity.Unknown, 0, 0, integerValue, displayColour, null);
                    intFunctions.Add(lookup, intFunction);
                }
            }

            return intFunction.Id;
        }

        /// <summary>
        /// One LED function per colour, named "LED.{colour}" and tagged "LED" and "LED.{colour}".
        /// Every one is constructed with LedStatus.Green and differs only by colour.
        /// </summary>
        public static FunctionId GetColourLedFunctionId(LedColourType displayColour)
        {
            ReadonlyLedAssignerFunction ledFunction;
            lock (ledLock)
            {
                if (!ledFunctions.TryGetValue(displayColour, out ledFunction))
                {
                    ledFunction = new ReadonlyLedAssignerFunction($"LED.{displayColour}",
                        AssignerRegularity.Unknown, 0, 0, LedStatus.Green,
                        new[] { "LED", $"LED.{displayColour}" }, displayColour);
                    ledFunctions.Add(displayColour, ledFunction);
                }
            }

            return ledFunction.Id;
        }
    }
}
