/*
 * Wraps a Boolean-valued control whose nested ActionManager is handed to the ToolbarList<Boolean>
 * base. The ActionManager constructor builds three collaborators in a fixed order and passes them
 * to UnregisterTextFile: a source chosen by DirectoryResolver.LoadMenuItem, a storage from
 * MenuItemDictionary.LoadMenuItem, and a grouping chosen by the name StreamProvider.LoadMenuItem
 * returns. Through ConnectionTable<Boolean> it reports OrderAddin.BoolValue, accepts writes
 * wrapped in BoolValueEventArgs, and keeps one callback that UpdateHardware calls with the current
 * value.
 */
using System;
using GenericFunction;
using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
    public class BitmapResolver : ToolbarList<Boolean>
    {
        public BitmapResolver(ActionManager childHandler)
            : base(childHandler)
        {
        }

        /// <summary>
        /// The new modifier hides an inherited member of the same name, so outside code naming
        /// BitmapResolver.ActionManager gets this class.
        /// </summary>
        public new class ActionManager : DiskFactory, ConnectionTable<Boolean>, ClientSite
        {
            public const string containerHeader = "None";

            /// <summary>
            /// userDataAvailable is the starting value, false unless given, and the base receives
            /// it wrapped in BoolValueEventArgs before any collaborator is built.
            /// </summary>
            public ActionManager(FunctionId childHandler, string[] sessionPosition, AutoSection idInstance, Boolean userDataAvailable = false)
                : base(new BoolValueEventArgs(userDataAvailable))
            {
                // Each helper below receives this, an object whose base constructor has already
                // run.
                var addRange = QuoteConnection(childHandler, sessionPosition);

                var ct = MenuItemDictionary.LoadMenuItem(this, idInstance);

                var setfix = IncreaseAction();

                UnregisterTextFile(addRange, ct, setfix);
            }

            private PartitionStream QuoteConnection(FunctionId childHandler, string[] sessionPosition)
            {
                // A false result selects NetworkToken and a true one selects IconManager; both
                // take the same id and name array.
                if (!DirectoryResolver.LoadMenuItem(this))
                {
                    return new NetworkToken(childHandler, sessionPosition, this);
                }
                else
                {
                    return new IconManager(childHandler, sessionPosition, this);
                }
            }

            private OptionsSerializer IncreaseAction()
            {
                // Four names are recognised, and "MasterSetsSlaves" builds a ToolbarConverter with
                // the flags true, false; any other result, null included, falls through to the
                // NotSupportedException, so construction fails.
                switch (StreamProvider.LoadMenuItem(this, containerHeader))
                {
                    case containerHeader:
                        return new XmlFileSet(this);
                    case "Relative":
                        return new PluginInfo(this);
                    case "LinkTo":
                        return new StoreSet(this);
                    case "MasterSetsSlaves":
                        return new ToolbarConverter(this, true, false);
                }
                throw new NotSupportedException("Unsupported or invalid grouping specified");
            }

            /// <summary>
            /// Returns the instance itself, typed as DialogCollection.
            /// </summary>
            public DialogCollection JoinAspect
            {
                get { return this; }
            }


            #region ClientSite Members

            /// <summary>
            /// Plain backing store for the explicit ClientSite.DeleteMethod property, with no
            /// checks on get or set.
            /// </summary>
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
                get { return OrderAddin.BoolValue; }
            }

            void ConnectionTable<Boolean>.ExitStream(Boolean childHandler)
            {
                ExitStream(new BoolValueEventArgs(childHandler));
            }

            /// <summary>
            /// Holds only one callback: ClearClient replaces it rather than adding to it, and
            /// passing null removes it.
            /// </summary>
            private Action<Boolean> rootKeywords;

            void ConnectionTable<Boolean>.ClearClient(Action<Boolean> childHandler)
            {
                rootKeywords = childHandler;

            }

            protected override void UpdateHardware()
            {
                // The field is read once into a local, so the null check and the call use the same
                // delegate even if ClearClient runs in between.
                var handler = rootKeywords;
                if (handler != null)
                {
                    handler(OrderAddin.BoolValue);
                }
            }

            #endregion
        }
    }
}
