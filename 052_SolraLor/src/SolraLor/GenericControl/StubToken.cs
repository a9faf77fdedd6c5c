/*
 * Implements a string-valued control whose nested ViewCollection starts from the given text, empty
 * unless supplied. Its constructor registers a TextFileStack source, a storage from
 * MenuItemDictionary (so Snapshot storage with AutoSection.NA throws ArgumentException) and always
 * an XmlFileSet grouping. Through ConnectionTable<string> it reads PrintAspect.TxtValue, writes
 * text wrapped in TextValueEventArgs, and sends the current text to one registered callback in
 * UpdateHardware.
 */
using System;
using GenericFunction;
using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
    public class StubToken : ToolbarList<string>
    {
        public StubToken(ViewCollection childHandler)
            : base(childHandler)
        {
        }

        /// <summary>
        /// The new modifier hides an inherited member with the same name.
        /// </summary>
        public new class ViewCollection : DirectoryContext, ConnectionTable<string>, ClientSite
        {
            public ViewCollection(FunctionId childHandler, string[] sessionPosition, AutoSection idInstance, string userDataAvailable = "")
                : base(new TextValueEventArgs(userDataAvailable))
            {
                UnregisterTextFile(new TextFileStack(childHandler, sessionPosition, this),
                                    MenuItemDictionary.LoadMenuItem(this, idInstance),
                                    new XmlFileSet(this));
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

            string ConnectionTable<string>.DisconnectActivity
            {
                // Returns the current text held in PrintAspect.
                get { return PrintAspect.TxtValue; }
            }

            void ConnectionTable<string>.ExitStream(string childHandler)
            {
                ExitStream(new TextValueEventArgs(childHandler));
            }

            /// <summary>
            /// Only one callback is kept; ClearClient replaces it, and null turns notification off.
            /// </summary>
            private Action<string> rootKeywords;

            void ConnectionTable<string>.ClearClient(Action<string> childHandler)
            {
                rootKeywords = childHandler;

            }

            protected override void UpdateHardware()
            {
                // Reads the delegate once so the null check and the call use the same instance.
                var handler = rootKeywords;
                if (handler != null)
                {
                    handler(PrintAspect.TxtValue);
                }
            }

            #endregion
        }
    }
}
