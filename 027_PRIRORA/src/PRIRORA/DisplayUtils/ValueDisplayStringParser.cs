/*
 * Turns typed text into value event args according to the kind of PrepareEventArgs. Real arguments
 * go through ParseRealValue, and integer arguments have their letters removed before being parsed
 * and clamped to their travel range. PRIRORAName and LongText arguments wrap the text unchanged.
 * The result is true only for input accepted without clamping, and newValueEventArgs stays null
 * when nothing could be parsed.
 */
using System;
using System.Text.RegularExpressions;
using DisplayUtils;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.DisplayUtils
{
    public class ValueDisplayStringParser
    {
        #region Public Constructors

        public ValueDisplayStringParser()
        {
        }

        #endregion

        #region Public Static Methods

        public static bool ParseString(
            string valueString,
            PrepareEventArgs prepareEventArgs,
            out ValueEventArgs newValueEventArgs)
        {
            newValueEventArgs = null;
            bool rv = false;
            // The type checks come first, so Real or Int arguments never reach the name or text
            // branches, whatever their DisplayAs.
            if (prepareEventArgs is RealPrepareEventArgs)
            {
                RealValueEventArgs valueEventArgsBlock;
                rv = valueString.ParseRealValue(prepareEventArgs as RealPrepareEventArgs, out valueEventArgsBlock);
                PriroraAssert.EXPECT(valueEventArgsBlock != null, rv);
                if (valueEventArgsBlock != null)
                {
                    newValueEventArgs = valueEventArgsBlock;
                }
            }
            else if (prepareEventArgs is IntPrepareEventArgs)
            {
                try
                {
                    // Only ASCII letters are removed, so "12 dB" parses as 12 because int.Parse
                    // allows trailing spaces. "1.5" throws FormatException, and the method returns
                    // false.
                    int num = int.Parse(Regex.Replace(valueString, "[a-zA-Z]", ""));
                    IntPrepareEventArgs args = (IntPrepareEventArgs) prepareEventArgs;
                    // For example, with TravelMax 10 the input 15 yields args holding 10 and a
                    // false result.
                    if (num < args.TravelMin)
                    {
                        num = args.TravelMin;
                    }
                    else if (num > args.TravelMax)
                    {
                        num = args.TravelMax;
                    }
                    else
                    {
                        rv = true;
                    }
                    newValueEventArgs = new IntValueEventArgs(num);
                }
                catch (FormatException)
                {
                    // Couldn't convert what was typed into an int
                }
                catch (OverflowException)
                {
                    // Too many digits to fit in an int
                }
            }
            else if (prepareEventArgs.DisplayAs == DisplayAs.PRIRORAName)
            {
                newValueEventArgs = new LongNameSetValueEventArgs(valueString, NameEditStatus.EditedAccepted);
                rv = true;
            }
            else if (prepareEventArgs.DisplayAs == DisplayAs.LongText)
            {
                newValueEventArgs = new TextValueEventArgs(valueString);
                rv = true;
            }
            return rv;
        }

        #endregion
    }
}
