/*
 * Defines the AddLabelAssociation console command, which links a numeric SolraLor Address to a
 * label id within one labelling system held by the LabellingManager singleton. The constructor
 * builds the command once and stores it for the Cmd property. When run, JoinComponent checks the
 * system, the address and the label id in turn and stops at the first failure with a console
 * message. Otherwise it asks the manager to register the association. Every result, including
 * exceptions, ends as console output.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Labelling;

namespace PRIRORA.SolraLor
    {
    /// <summary>
    /// Add SolraLor label association command class.
    /// </summary>
    internal sealed class ConfigToken
        {
        /// <summary />
        private const string rootVersion = "LabellingSystem";

        /// <summary />
        private const string rootKeywords = "LabelId";

        /// <summary />
        private const string generatorCache = "Address";

        /// <summary />
        private PRIRORA.CmdInterp.CmdBase valuesID;

        /// <summary />
        private readonly LabellingManager optionsMap = LabellingManager.Instance;

        /// <summary>
        /// To create AddLabelAssociationCommand instance.
        /// </summary>
        internal ConfigToken()
            {
            // The handler reads these three arguments back by name, so the constant names must
            // match those registered here.
            Cmd = new Cmd("AddLabelAssociation", "Add label association to specified labelling system.",
                          new CmdArgsDelegate(JoinComponent),
                          new MandatoryArgument(rootVersion, "The labelling system to add label to"),
                          new MandatoryArgument(generatorCache, "The associated SolraLor Address"),
                          new MandatoryArgument(rootKeywords, "The label id"));
            }

        /// <summary>
        /// AddLabelAssociationCommand Cmd.
        /// </summary>
        public CmdBase Cmd
            {
            get
                {
                return valuesID;
                }
            // The setter is private, so the command is fixed once the constructor has run.
            private set
                {
                valuesID = value;
                }
            }

        /// <summary>
        /// CmdArgsDelegate for CLI argument handler.
        /// </summary>
        /// <param name="values"  />
        private void JoinComponent(UserArgumentValues values)
            {
            // parse args
            try
                {
                LabellingSystemId labellingSystemId;
                // The system text must parse as a LabellingSystemId value.
                if (!values.GetEnumValueForArgument(rootVersion, out labellingSystemId))
                    {
                    Console.WriteLine("LabellingSystem value was not sufficient.");
                    return;
                    }

                // None parses as an enum member but is rejected as a target system.
                if (labellingSystemId == LabellingSystemId.None)
                    {
                    Console.WriteLine(labellingSystemId + " is not a valid LabelsDatabaseSystem.");
                    return;
                    }

                string addressString;
                if (!values.GetValueForArgument(generatorCache, out addressString))
                    {
                    Console.WriteLine("Address value was not sufficient.");
                    return;
                    }

                Address address;
                // Only the numeric Address form is accepted here; no domain-name resolution is
                // tried.
                if (!Address.TryParse(addressString, out address))
                    {
                    Console.WriteLine("Unable to resolve '" + addressString + "' as address.");
                    return;
                    }

                ushort labelId;
                // Label ids must fit a ushort, 0 to 65535; e.g. 70000 fails conversion and the
                // command stops here.
                if (!values.GetUshortValueForArgument(rootKeywords, out labelId))
                    {
                    Console.WriteLine("LabelId value was not able to convert to ushort.");
                    return;
                    }

                // A false result from the manager is reported, and the confirmation line is
                // skipped.
                if (!optionsMap.TryRegisterLabelAssociation(labellingSystemId, new LabelAssociation(address, labelId)))
                    {
                    Console.WriteLine("Failed to Register Label Association with '" + addressString +
                                      "' as address.");
                    return;
                    }

                // Reached only after the association has been registered.
                Console.WriteLine("Called AddLabelAssociationCommand with " + labellingSystemId + ", " + labelId +
                                  ", " + addressString);
                }
            catch (Exception e)
                {
                // Any exception from parsing or registration ends here with only its message
                // printed.
                Console.WriteLine("Encountered an error showing all labels received: " + e.Message);
                }
            }
        }
    }
