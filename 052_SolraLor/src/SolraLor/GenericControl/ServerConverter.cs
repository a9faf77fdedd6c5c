/*
 * Abstract base for assigner functions that reject input. The constructors fix the validity,
 * display-unit and LED settings, and the input members are sealed so subclasses cannot reopen
 * them.
 */
using System;
using System.Diagnostics;

using PRIRORA.NetworkTypes;
using PRIRORA.AssignerLib;
using PRIRORA.UtilsLib;
using PRIRORA.GenericFunctionLib;

namespace SolraLor.GenericControl
{
    public abstract class ServerConverter
        : AssignerFunction
    {
        /// <summary>
        /// The string-based constructor builds a FunctionId and forwards here; initialCache may be
        /// omitted as null.
        /// </summary>
        protected ServerConverter(FunctionId functionId, DisplayAs controlType, ValueEventArgs initialCache = null )
            : base( functionId, controlType, initialCache, InputValidity.Connected, OutputValidity.NotConnected, DisplayUnits.None, LedColourType.Default, true ) {}

        protected ServerConverter(string path, AssignerRegularity regularity, int assignments, int index, DisplayAs control, ValueEventArgs initialState = null )
            : this( new FunctionId(path, regularity, assignments, index), control, initialState ) {}

        /// <summary> N/A. Always throws an exception.</summary>
        protected sealed override void Input( ValueEventArgs e )
        {
            throw new InvalidOperationException("Can not provide input to an OutputOnlyAssignerFunction");
        }

        /// <summary>N/A. Always returns <c>false</c> .</summary>
        public sealed override bool SetInputValidity( InputValidity validity, bool prepareAgain = true )
        {
            // Debug.Assert only fires in debug builds; release builds just return false.
            Debug.Assert( false, "Should never happen" );

            return false;
        }
    }
}
