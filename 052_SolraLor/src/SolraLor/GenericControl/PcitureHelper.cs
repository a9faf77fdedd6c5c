/*
 * Provides a control over any struct value type, named sessionPosition here, usually an enum given
 * EnumValueEventArgs. The ConditionSet constructor builds a source, a storage and a grouping
 * inline and passes them to UnregisterTextFile. Storage is chosen like MenuItemDictionary's but
 * without its AutoSection.NA check, and grouping accepts only "None", "MasterSetsSlaves" and
 * "LinkTo". Values are read from CloneMemory.EnumValue, written back wrapped in
 * EnumValueEventArgs, and sent to one registered callback by UpdateHardware.
 */
using System;
using GenericFunction;
using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
    public class PcitureHelper<sessionPosition> : ToolbarList<sessionPosition>
        where sessionPosition : struct
    {
        public PcitureHelper(ConditionSet childHandler)
            :base(childHandler)
        {
        }

        public new class ConditionSet : NetworkInvoker<sessionPosition>, ConnectionTable<sessionPosition>, ClientSite
        {
            /// <summary>
            /// userDataAvailable, already wrapped, is the starting value; idInstance matters only
            /// when Snapshot storage is chosen.
            /// </summary>
            public ConditionSet(FunctionId childHandler, string[] d, AutoSection idInstance, EnumValueEventArgs<sessionPosition> userDataAvailable)
                : base(userDataAvailable)
            {
                EmulatorConverter<sessionPosition> source;
                // A false result gives a plain EmulatorConverter, and a true one gives a
                // SelectionConverter, stored in the same variable.
                if (!DirectoryResolver.LoadMenuItem(this))
                {
                    source = new EmulatorConverter<sessionPosition>(childHandler, d, this);
                }
                else
                {
                    source = new SelectionConverter<sessionPosition>(childHandler, d, this);
                }

                CommandScope storage;
                switch (IconHelper.LoadMenuItem(this, "None"))
                {
                    case "None":
                        storage = new ControlEventArgs(this);
                        break;
                    case "Console":
                        storage = new DiskTree(this);
                        break;
                    case "Snapshot":
                        // Unlike MenuItemDictionary, AutoSection.NA is not rejected here and is
                        // passed straight to the snapshot storage.
                        storage = new PRIRORA.GenericFunctionLib.SnapshotStorageGenericStorage(this ,idInstance);
                        break;
                    default:
                        // An unrecognised storage name is reported as an error before
                        // UnregisterTextFile runs.
                        throw new InvalidOperationException("Unknown storage type configured for control.");
                }

                OptionsSerializer grouping;

                switch (StreamProvider.LoadMenuItem(this, "None"))
                {
                    case "None":
                        grouping = new XmlFileSet(this);
                        break;
                    // "Relative" is not among the names here, so it reaches the default branch and
                    // throws.
                    case "MasterSetsSlaves":
                        grouping = new ToolbarConverter(this, true, false);
                        break;
                    case "LinkTo":
                        grouping = new StoreSet(this);
                        break;
                    default:
                        // An unrecognised grouping name is also reported as an error.
                        throw new InvalidOperationException("Unknown grouping type configured for control.");
                }

                // Same order as the other controls: source, storage, grouping.
                UnregisterTextFile(source, storage, grouping);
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

            sessionPosition ConnectionTable<sessionPosition>.DisconnectActivity
            {
                // Reports CloneMemory.EnumValue directly; no conversion is needed because the
                // interface uses the same type.
                get { return CloneMemory.EnumValue; }
            }

            void ConnectionTable<sessionPosition>.ExitStream(sessionPosition childHandler)
            {
                // Wraps the written value so the inherited ExitStream receives typed event data.
                ExitStream(new EnumValueEventArgs<sessionPosition>(childHandler));
            }

            /// <summary>
            /// Holds a single callback; a later ClearClient call replaces it, and null removes it.
            /// </summary>
            private Action<sessionPosition> rootKeywords;

            void ConnectionTable<sessionPosition>.ClearClient(Action<sessionPosition> childHandler)
            {
                rootKeywords = childHandler;
            }

            protected override void UpdateHardware()
            {
                // The delegate is copied once, so the check and the call agree even if the field
                // changes.
                var handler = rootKeywords;
                if (handler != null)
                {
                    handler(CloneMemory.EnumValue);
                }
            }

            #endregion
        }
    }
}
