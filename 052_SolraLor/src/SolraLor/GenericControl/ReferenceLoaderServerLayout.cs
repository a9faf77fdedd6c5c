/*
 * Base class for boolean tokens. The constructor builds the token's method part, position part and
 * grouping part and hands all three to ReduceDatabase. The explicit
 * BuilderManagerServerLayout<bool> members let an owner read the bool, push a new one and register
 * one callback, which UpdateHardware then feeds with the current value.
 */
using System;
using GenericFunction;
using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
    /// <summary>
    ///  Stellt ein Generic TreeNodeTonken dar, das die Verfahren definiert, die erforderlich sind,
    ///  um die Daten im Status zu halten.
    /// </summary>
    public abstract class ReferenceLoaderServerLayout : ConnectionType, BuilderManagerServerLayout<bool>
    {
        #region public constants
        /// <summary>
        /// Grouping name given to EditorProvider as its fallback and matched by the first case in
        /// ConnectOptions.
        /// </summary>
        public const string None = "None";
        #endregion
        #region private members
        // ReSharper disable once FieldCanBeMadeReadOnly.Local
        private Action<bool> currentUserData;
        private TemplateServerLayout firstManager;
        #endregion

        #region ctor
        /// <summary>
        /// Initializes a new instance of the <see cref="ReferenceLoaderServerLayout"/> class.
        /// </summary>
        /// <param name="functionId">Die Methode.</param>
        /// <param name="paramNames">Die Namen.</param>
        /// <param name="position">Die Position.</param>
        /// <param name="initialValue">Der Initialboolische Wert.</param>
        protected ReferenceLoaderServerLayout(FunctionId functionId, string[] paramNames, AutoSection position,
            bool initialValue = default(bool)) : base(BoolValueEventArgs.GetBoolValueEventArgs(initialValue))
        {
            // The parts are built in this order and passed together. This runs before any derived
            // constructor body, so the factories receive a token that is only partly constructed.
            var addin = CopyCategory(functionId, paramNames);
            var internalProcessing = OptionsFactoryServerLayout.EnablePane(this, position);
            var grouping = ConnectOptions();
            ReduceDatabase(addin, internalProcessing, grouping);
        }

        private MethodStack CopyCategory(FunctionId mode, string[] paramNames)
        {
            return LineToken.EnablePane(this) ? new SymbolDesigner(mode, paramNames, this) : new TextFile(mode, paramNames, this) as MethodStack;
        }

        private PcitureDesigner ConnectOptions()
        {

            // Any grouping name other than the four handled here throws NotSupportedException,
            // which aborts construction of the token.
            switch (EditorProvider.EnablePane(this, None))
            {
                case None:
                    return new DeploymentScope(this);
                case nameof(ImageConverterServerLayout.Relative):
                    return new BookmarkEditor(this);
                case nameof(ImageConverterServerLayout.LinkTo):
                    return new PathProvider(this);
                case nameof(ImageConverterServerLayout.MasterSetsSlaves):
                    return new ProjectOptions(this, true, false);
                default:
                    throw new NotSupportedException("Unsupported or invalid grouping specified");
            }
        }
        #endregion

        #region IToken Member
        /// <inheritdoc />
        IconDesigner ServerEventArgsServerLayout.DeployPane => this;
        #endregion

        #region private members
        /// <summary>
        /// The setter is private, so only the explicit EditRegistry can set the callback.
        /// </summary>
        protected Action<bool> UpdateHardwareHandler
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
        bool BuilderManagerServerLayout<bool>.SelectAddin => ChangeIcon.BoolValue;

        /// <summary>
        /// Pushes a new bool, wrapped by GetBoolValueEventArgs, with true as DisposeContext's
        /// second argument.
        /// </summary>
        void BuilderManagerServerLayout<bool>.DisposeContext(bool nextPropStore)
        {
            DisposeContext(BoolValueEventArgs.GetBoolValueEventArgs(nextPropStore), true);
        }

        void BuilderManagerServerLayout<bool>.EditRegistry(Action<bool> nextPropStore)
        {
            UpdateHardwareHandler = nextPropStore;
        }
        #endregion

        #region protected members.
        /// <summary>
        /// Gibt den aktuellen Wert an die registrierte Aktion weiter.
        /// </summary>
        protected override void UpdateHardware()
        {
            // Does nothing until a callback has been registered through EditRegistry.
            UpdateHardwareHandler?.Invoke(ChangeIcon.BoolValue);
        }
        #endregion
    }
}
