/*
 * Exposes an enum-backed setting as a Boolean control. NetworkSerializer stores a value of the
 * struct type sessionPosition through NetworkInvoker but implements ConnectionTable<Boolean>, so
 * subclasses supply JoinPlugin to turn a stored value into a Boolean and CopyProject to turn a
 * Boolean into a value to store. Its constructor builds a source, a storage and a grouping from
 * configuration lookups and passes them to UnregisterTextFile. Reads and callbacks go through
 * JoinPlugin, writes through CopyProject.
 */
using System;

using GenericFunction;
using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
    public abstract class ReferenceAttribute<sessionPosition> : ToolbarList<Boolean>
        where sessionPosition : struct
    {
        protected ReferenceAttribute(NetworkSerializer childHandler)
            : base(childHandler)
        {
        }

        public abstract class NetworkSerializer : NetworkInvoker<sessionPosition>, ConnectionTable<Boolean>, ClientSite
        {
            #region TabletManagerr Members

            /// <summary>
            /// The one Boolean callback, set by ClearClient and called from UpdateHardware.
            /// </summary>
            private Action<Boolean> rootKeywords;

            #endregion

            /// <summary>
            /// Used on every read and notification to turn the stored value into the Boolean
            /// callers see.
            /// </summary>
            protected abstract bool JoinPlugin(sessionPosition childHandler);
            /// <summary>
            /// Used on every write to turn the incoming Boolean into the value that is stored.
            /// </summary>
            protected abstract sessionPosition CopyProject(bool childHandler);

            /// <summary>
            /// idInstance is used only when the storage name is "Snapshot"; userDataAvailable is
            /// the starting stored value.
            /// </summary>
            protected NetworkSerializer(FunctionId childHandler, string[] d, AutoSection idInstance, EnumValueEventArgs<sessionPosition> userDataAvailable)
                : base(userDataAvailable)
            {
                EmulatorConverter<sessionPosition> source;
                // A false result selects EmulatorConverter, and a true one selects
                // SelectionConverter.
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
                        // AutoSection.NA is passed through here without the ArgumentException that
                        // MenuItemDictionary raises.
                        storage = new PRIRORA.GenericFunctionLib.SnapshotStorageGenericStorage(this, idInstance);
                        break;
                    default:
                        // An unknown storage name fails construction, as in the built twin.
                        throw new NotSupportedException("Unsupported or invalid storage specified");
                }

                OptionsSerializer grouping;
                switch (StreamProvider.LoadMenuItem(this, "None"))
                {
                    case "None":
                        grouping = new XmlFileSet(this);
                        break;
                    case "MasterSetsSlaves":
                        grouping = new ToolbarConverter(this, true, false);
                        break;
                    case "LinkTo":
                        grouping = new StoreSet(this);
                        break;
                    default:
                        // An unknown grouping name also fails; "Relative" is not supported here.
                        throw new NotSupportedException("Unsupported or invalid grouping specified");
                }

                // Registers the three parts in the same source, storage, grouping order as the
                // other controls.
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

            Boolean ConnectionTable<Boolean>.DisconnectActivity
            {
                // Converts the stored value with the subclass mapping each time it is read.
                get { return JoinPlugin(CloneMemory.EnumValue); }
            }

            void ConnectionTable<Boolean>.ExitStream(Boolean childHandler)
            {
                // A Boolean write is mapped to a stored value first, then wrapped in
                // EnumValueEventArgs for the inherited ExitStream.
                ExitStream(new EnumValueEventArgs<sessionPosition>(CopyProject(childHandler)));
            }

            void ConnectionTable<Boolean>.ClearClient(Action<Boolean> childHandler)
            {
                rootKeywords = childHandler;
            }

            /// <summary>
            /// Callers registered through ClearClient receive the mapped Boolean, not the raw
            /// stored value.
            /// </summary>
            protected override void UpdateHardware()
            {
                var handler = rootKeywords;
                if (handler != null)
                {
                    handler(JoinPlugin(CloneMemory.EnumValue));
                }
            }

            #endregion
        }
    }
}
