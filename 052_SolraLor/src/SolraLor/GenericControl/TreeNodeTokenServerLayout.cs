#region using
using System;
using GenericFunction;
using PRIRORA.NetworkTypes;
#endregion

namespace SolraLor.GenericControl
{
    /// <inheritdoc />
    public class DriveConverterServerLayout<syncObjectCache> : MethodServerLayout<syncObjectCache> where syncObjectCache : struct
    {
        #region public constants
        public const string None = "None";
        #endregion

        #region ctors
        /// <summary>
        /// The nested token passed in is handed to the base layout, which drives it from there.
        /// </summary>
        public DriveConverterServerLayout(TreeNodeTokenServerLayout nextPropStore) : base(nextPropStore)
        {
        }
        #endregion

        #region public types
        /// <summary>
        ///  Stellt ein Generic TreeNodeTonken dar, das die Verfahren definiert, die erforderlich sind,
        ///  um die Daten im Status zu halten.
        /// </summary>
        public abstract class TreeNodeTokenServerLayout : ConnectionType, BuilderManagerServerLayout<syncObjectCache>
        {
            #region private members

            private readonly StoreServerLayout<syncObjectCache> currentMessage;
            private Action<syncObjectCache> currentUserData;
            private TemplateServerLayout firstManager;

            #endregion
            #region ctor    
            /// <summary>
            /// Initializes a new instance of the <see cref="TreeNodeTokenServerLayout"/> class.
            /// </summary>
            /// <param name="mode">Die Methode.</param>
            /// <param name="paramNames">die Liste der Namen</param>
            /// <param name="position">Die Position.</param>
            /// <param name="valueHandler">Die Methode, welche die Werte vom Datatyp bestimmt.</param>
            /// <param name="data">Der Initialwert.</param>
            protected TreeNodeTokenServerLayout( FunctionId mode, string[] paramNames, AutoSection position, StoreServerLayout<syncObjectCache> valueHandler, syncObjectCache data)
                : base(new BoolValueEventArgs(valueHandler.EnablePane(data)))
            {
                // The converter must be stored before CopyCategory and the grouping run, because
                // ListDialog and SaveAction read it.
                currentMessage = valueHandler;
                // Parts are built in this order (label, position, grouping) and then given to
                // ReduceDatabase together.
                var addin = CopyCategory(mode, paramNames);
                var internalProcessing = OptionsFactoryServerLayout.EnablePane(this, position);
                var grouping = ConnectOptions();
                ReduceDatabase(addin, internalProcessing, grouping);
            }

            private MethodStack CopyCategory(FunctionId mode, string[] paramNames)
            {
                // LineToken decides which label part is used; both kinds receive the same function
                // id and names.
                return LineToken.EnablePane(this) ? new SymbolDesigner(mode, paramNames, this) : new TextFile(mode, paramNames, this) as MethodStack;
            }

            private PcitureDesigner ConnectOptions()
            {

                // The grouping name falls back to "None" when none is set. Only None, Relative,
                // LinkTo and MasterSetsSlaves are accepted.
                switch (EditorProvider.EnablePane(this, nameof(ImageConverterServerLayout.None)))
                {
                    case nameof(ImageConverterServerLayout.None):
                        return new DeploymentScope(this);
                    case nameof(ImageConverterServerLayout.Relative):
                        return new BookmarkEditor(this);
                    case nameof(ImageConverterServerLayout.LinkTo):
                        return new PathProvider(this);
                    case nameof(ImageConverterServerLayout.MasterSetsSlaves):
                        return new ProjectOptions(this, true, false);
                    default:
                        // Any other grouping name stops construction here, so a token with an
                        // unknown grouping is never created.
                        throw new NotSupportedException("Unsupported or invalid grouping specified");
                }
            }
            #endregion

            #region IToken Member
            /// <inheritdoc />
            IconDesigner ServerEventArgsServerLayout.DeployPane => this;
            #endregion

            #region private members
            protected Action<syncObjectCache> UpdateHardwareHandler
            {
                get { return currentUserData; }
                private set { currentUserData = value; }
            }
            TemplateServerLayout ServerEventArgsServerLayout.UpdateMenu
            {
                get { return firstManager; }
                set { firstManager = value; }
            }
            /// <summary>
            /// Ruft den Wert ab.
            /// </summary>
            /// <value>Der Wert.</value>
            syncObjectCache BuilderManagerServerLayout<syncObjectCache>.SelectAddin => SaveAction(ChangeIcon.BoolValue);

            void BuilderManagerServerLayout<syncObjectCache>.DisposeContext(syncObjectCache nextPropStore)
            {
                // An incoming typed value is mapped to its boolean form before it is stored. The
                // true flag is passed with it.
                DisposeContext(BoolValueEventArgs.GetBoolValueEventArgs(ListDialog(nextPropStore)), true);
            }

            void BuilderManagerServerLayout<syncObjectCache>.EditRegistry(Action<syncObjectCache> nextPropStore)
            {
                // Only one handler is kept; a new registration replaces the previous one.
                UpdateHardwareHandler = nextPropStore;
            }
            #endregion

            #region protected members.
            /// <summary>
            /// Der Datentyp des Wertes wird in den korrespondierenden boolschen Wert gewechselt und zurückgegeben.
            /// </summary>
            /// <param name="nextPropStore">Der Wert des Datentyps.</param>
            /// <returns>Der korrespondierende boolsche Wert.</returns>
            protected bool ListDialog(syncObjectCache nextPropStore)
            {
                return currentMessage.EnablePane(nextPropStore);
            }
            /// <summary>
            /// Der boolsche Wert wird in den korrespondierenden Datentyp des Wertes gewechselt und zurückgegeben.
            /// </summary>
            /// <param name="nextPropStore">Der boolsche Wert.</param>
            /// <returns>Der korrespondierende Datentyp</returns>
            protected syncObjectCache SaveAction(bool nextPropStore)
            {
                return currentMessage.LoadPage(nextPropStore);
            }

            /// <summary>
            /// The stored boolean is mapped back to the typed value before the handler is called.
            /// Nothing happens while no handler is registered.
            /// </summary>
            protected override void UpdateHardware()
            {
                UpdateHardwareHandler?.Invoke(SaveAction(ChangeIcon.BoolValue));
            }
            #endregion
        }
        #endregion
    }
}
