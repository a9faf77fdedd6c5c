/*
 * A token pair for struct-typed enum values. ViewLoaderServerLayout only hands its
 * PageLayoutServerLayout to the MethodServerLayout base. The nested token keeps the value as
 * EnumValueEventArgs, builds its parts in the constructor and offers read, write and callback
 * members through BuilderManagerServerLayout.
 */
#region using
using System;
using GenericFunction;
using PRIRORA.NetworkTypes;
#endregion

namespace SolraLor.GenericControl
{
    public class ViewLoaderServerLayout<syncObjectCache> : MethodServerLayout<syncObjectCache> where syncObjectCache : struct
    {
        #region ctors
        public ViewLoaderServerLayout(PageLayoutServerLayout nextPropStore) : base(nextPropStore)
        {
        }


        public class PageLayoutServerLayout : FormHelper<syncObjectCache>, BuilderManagerServerLayout<syncObjectCache>
        {
            #region private members
            /// <summary>
            /// Die Eventhandlermethode, die im Falle von Datenänderungen aufgerufen wird...
            /// </summary>
            private Action<syncObjectCache> syncObjectHandle;

            private TemplateServerLayout firstManager;
            #endregion

            #region ctor
            /// <summary>
            /// The start value comes from wrapperDisposed, and the method, position and grouping
            /// parts are all built in this constructor.
            /// </summary>
            public PageLayoutServerLayout(FunctionId nextPropStore, string[] d, AutoSection activeManager, EnumValueEventArgs<syncObjectCache> wrapperDisposed) : base(wrapperDisposed)
            {
                // Both method parts get the int slider resource. LineToken.EnablePane picks
                // ControlConverter when true and MenuService otherwise.
                var addin = LineToken.EnablePane(this) ? (MethodStack) new ControlConverter<syncObjectCache>(nextPropStore, d, this, GenericStorageDescription.GetIntSliderResource()) : new MenuService<syncObjectCache>(nextPropStore, d, this, GenericStorageDescription.GetIntSliderResource());
                var internalProcessing = OptionsFactoryServerLayout.EnablePane(this, activeManager);
                // Only None, MasterSetsSlaves and LinkTo are handled. Any other grouping fails
                // construction, as in the boolean tokens.
                switch (EditorProvider.EnablePane(this, nameof(ImageConverterServerLayout.None)))
                {
                    case nameof(ImageConverterServerLayout.None):
                        // Each branch registers all three parts in one call, so the grouping name
                        // decides only the third part.
                        ReduceDatabase(addin, internalProcessing, new DeploymentScope(this));
                        break;
                    case nameof(ImageConverterServerLayout.MasterSetsSlaves):
                        ReduceDatabase(addin, internalProcessing, new ProjectOptions(this, true, false));
                        break;
                    case nameof(ImageConverterServerLayout.LinkTo):
                        ReduceDatabase(addin, internalProcessing, new PathProvider(this));
                        break;
                    default:
                        throw new NotSupportedException("Unsupported or invalid grouping specified");
                }
            }  
            #endregion

            #region IToken Member
            /// <summary>
            /// Public here, whereas the boolean token implements DeployPane as an explicit
            /// interface member.
            /// </summary>
            public IconDesigner DeployPane => this;
            TemplateServerLayout ServerEventArgsServerLayout.UpdateMenu
            {
                get { return firstManager; }
                set { firstManager = value; }
            }
            /// <summary>
            /// Ruft den Wert ab.
            /// </summary>
            /// <value>Der Wert.</value>
            syncObjectCache BuilderManagerServerLayout<syncObjectCache>.SelectAddin => LoadProcess.EnumValue;

            /// <summary>
            /// Unlike the bool and float tokens, this calls the one-argument DisposeContext and
            /// passes no second flag.
            /// </summary>
            void BuilderManagerServerLayout<syncObjectCache>.DisposeContext(syncObjectCache nextPropStore)
            {
                DisposeContext(new EnumValueEventArgs<syncObjectCache>(nextPropStore));
            }

            /// <summary>
            /// Keeps one callback; registering again replaces it.
            /// </summary>
            void BuilderManagerServerLayout<syncObjectCache>.EditRegistry(Action<syncObjectCache> nextPropStore)
            {
                syncObjectHandle = nextPropStore;
            }
            #endregion

            #region protected members
            /// <summary>
            /// Gibt den aktuellen Wert an die registrierte Aktion weiter.
            /// </summary>
            protected override void UpdateHardware()
            {
                // Forwards the current enum value to the callback; nothing happens before
                // EditRegistry has run.
                syncObjectHandle?.Invoke(LoadProcess.EnumValue);
            }
            #endregion
        }
        #endregion
    }
}
