using System;
using System.Runtime.Serialization.Json;
using PRIRORA.SolraLor;

using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Labelling;
using PRIRORA.Utils;

namespace SolraLor
{
    /// <summary>
    /// A class to register SolraLor commands.
    /// </summary>
    internal sealed class PackageEventArgsOutlineAttribute
    {
        /// <summary>
        /// The LabellingManager instance.
        /// </summary>
        private readonly LabellingManager _labellingManager = LabellingManager.Instance;

        #region Constructors
        /// <summary>
        /// Create a new instance of this command register class.
        /// </summary>
        internal PackageEventArgsOutlineAttribute()
        {
            // LabelCount has to parse as a ushort, so at most 65535 test entries can be requested
            // in one call.
            Cmd = new Cmd("AddTestData",
              "Add labelling test data to specified labelling system.",
              CopyBuilder,
              new MandatoryArgument(TheSystem, "The labelling system to add label to"),
              new MandatoryArgument(LabelCount, "The amount of labels an associations to create")
            );
        }

        #endregion

        #region MethodSignature

        /// <summary>
        /// The Cmd specifying the command's name and default
        /// arguments which can be overridden by passing values
        /// to this class's constructor.
        /// </summary>
        public CmdBase Cmd { get; private set; }
        #endregion

        #region MethodAction

        /// <summary>
        /// The method to determine how to respond to the command.
        /// </summary>
        /// <param name="userParameters">A sequence of user arguments, keyed by the corresponding argument's long name.</param>
        private void CopyBuilder(UserArgumentValues userParameters)
        {
            try
            {
                if (false == userParameters.GetEnumValueForArgument(TheSystem, out LabellingSystemId labellingSystemId))
                {
                    Console.WriteLine("LabellingSystem value was not sufficient.");
                    return;
                }

                if (labellingSystemId == LabellingSystemId.Unknown)
                {
                    Console.WriteLine(labellingSystemId.ToString() + " is not a valid LabelsDatabaseSystem.");
                    return;
                }

                // A count of zero parses but is rejected, so at least one label is always
                // requested.
                if (false == userParameters.GetUshortValueForArgument(LabelCount, out ushort count) || count < 1)
                {
                    Console.WriteLine("LabelCount value was not sufficient.");
                    return;
                }

                // Exceptions thrown while adding data are caught below and printed; no success
                // result is checked.
                _labellingManager.AddTestData(labellingSystemId, count);

                Console.WriteLine("Called AddTestData with " + labellingSystemId.ToString() + ", " + count.ToString() + ".");

            }
            catch (Exception e)
            {
                Console.WriteLine("Encountered an error showing all labels received: " + e.Message);
            }

        }

        #endregion

        #region OutlineSpec

        #region Arguments

        private const string TheSystem = "LabellingSystem";
        private const string LabelCount = "LabelCount";

        #endregion

        #endregion

    }
}
