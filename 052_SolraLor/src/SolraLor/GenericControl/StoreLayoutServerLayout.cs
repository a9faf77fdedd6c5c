/*
 * Factories that turn a Parameter into a token. DeployIcon derives display legends from the
 * parameter name and passes them, together with the FunctionId, to SearchPartition. Each subclass
 * implements SearchPartition to build the token that fits the parameter type named by LoadPage.
 * The concrete factories are MEF exports of StoreLayoutServerLayout, so they can be imported as a
 * set and told apart by LoadPage. The generic enum factory is abstract and needs a closed subclass
 * before it can be used.
 */
#region using

using System;
using System.ComponentModel.Composition;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.NetworkTypes;
using Utils;

#endregion

namespace SolraLor.GenericControl
{
    /// <summary>
    /// Repräsentiert ein Generic VIEW Token.
    /// </summary>
    public abstract class StoreLayoutServerLayout
    {
        #region public constants
        /// <summary>
        /// Name length above which DeployIcon adds a shortened legend before the full one.
        /// </summary>
        public const int ConnectionEnd = 4;
        #endregion

        #region protected internal properties
        /// <summary>
        /// Entry point that turns a parameter and its function id into a token through the
        /// subclass's SearchPartition.
        /// </summary>
        internal TemplateServerLayout DeployIcon(Parameter nextPropStore, FunctionId syncObjectCache)
        {
            var key = nextPropStore.Name;
            var index = key.LastIndexOfAny(new char[] { '.' });
            // Keeps the text after the last dot, unless there is no dot or the dot ends the name.
            // For example, Mixer.Gain gives Gain, while Mixer. stays Mixer. The Name must not be
            // null.
            var keys = (index == -1 || index == key.Length - 1)? key:key.Substring(index + 1);
            // Gain, at 4 characters, yields one legend. Threshold, at 9, yields two: first the
            // form UncheckMethod produces with ConnectionEnd, then the full text.
            var keyArray = keys.Length > ConnectionEnd
                ? new[] { keys.UncheckMethod(DeviceStackServerLayout.Abbreviate, ConnectionEnd), keys }
                : new[] { keys };
            return SearchPartition(new CommandLoaderServerLayout
            {
                FunctionId = syncObjectCache,
                Legends = keyArray
            });
        }

        /// <summary>
        /// Parameter type that this factory builds tokens for.
        /// </summary>
        protected internal abstract Type LoadPage { get; }
        #endregion

        #region protected methods
        /// <summary>
        /// Erstellt anhand der übergebenen Daten ein VIEW Token
        /// </summary>
        /// <param name="nextPropStore">Die Funktion und die Beschriftungen des Tokens.</param>
        /// <returns>Das erstellte Token.</returns>
        protected abstract TemplateServerLayout SearchPartition(CommandLoaderServerLayout nextPropStore);
        #endregion

        #region Help class
        protected class CommandLoaderServerLayout
        {
            public FunctionId FunctionId { get; set; }
            public string[] Legends { get; set; }
        }
        #endregion
    }
    #region Factories
    /// <summary>
    /// Float gain factory; only the FunctionId is used, and the legends are ignored.
    /// </summary>
    [Export(typeof(StoreLayoutServerLayout))]
    public class AssemblyStackServerLayout : StoreLayoutServerLayout
    {
        protected internal override Type LoadPage => typeof(FloatGainParameter);

        protected override TemplateServerLayout SearchPartition(CommandLoaderServerLayout nextPropStore)
        {
            return new StoreSerializerServerLayout(nextPropStore.FunctionId, default(AutoSection));
        }
    }

    [Export(typeof(StoreLayoutServerLayout))]
    public class ConnectionQueueServerLayout : StoreLayoutServerLayout
    {
        protected internal override Type LoadPage => typeof(BoolParameter);

        protected override TemplateServerLayout SearchPartition(CommandLoaderServerLayout nextPropStore)
        {
            // Bool tokens receive the legends, default(AutoSection) and false as their last
            // argument, and pulse tokens are built the same way.
            return
                new ProcessDesignerServerLayout(new ProcessDesignerServerLayout.AddinFactoryServerLayout(nextPropStore.FunctionId, nextPropStore.Legends, default(AutoSection), false));
        }
    }

    /// <summary>
    /// Not exported itself. A closed subclass chooses TEnum, and both overrides are sealed, so the
    /// enum token type stays fixed.
    /// </summary>
    public abstract class ConditionOptionsServerLayout<TEnum> : StoreLayoutServerLayout
            where TEnum : struct
    {
        #region CTORS
        /// <summary>
        /// Initializes a new instance of the <see cref="ConditionOptionsServerLayout{TEnum}"/> class.
        /// </summary>
      
        protected ConditionOptionsServerLayout()
        {
        }
        #endregion

        #region protected methods
        protected internal sealed override Type LoadPage => typeof(EnumParameter<TEnum>);

        protected sealed override TemplateServerLayout SearchPartition(CommandLoaderServerLayout d)
        {
            // The token starts at default(TEnum).
            return new ViewLoaderServerLayout<TEnum>(new ViewLoaderServerLayout<TEnum>.PageLayoutServerLayout(d.FunctionId, d.Legends, default(AutoSection), new EnumValueEventArgs<TEnum>(default(TEnum))));
        }
        #endregion
    }

    [Export(typeof (StoreLayoutServerLayout))]
    public sealed class DatabaseTreeServerLayout : StoreLayoutServerLayout
    {
        protected internal override Type LoadPage => typeof(IntParameter);

        protected override TemplateServerLayout SearchPartition(CommandLoaderServerLayout nextPropStore)
        {
            return
               new ComponentEventArgsServerLayout(new ComponentEventArgsServerLayout.SelectionHelperServerLayout(nextPropStore.FunctionId, nextPropStore.Legends, default(AutoSection)));

        }
    }

    [Export(typeof(StoreLayoutServerLayout))]
    public class ControlEditorServerLayout : StoreLayoutServerLayout
    {
        protected internal override Type LoadPage => typeof(MeterSlotParameter);

        protected override TemplateServerLayout SearchPartition(CommandLoaderServerLayout nextPropStore)
        {
            // The nested object initializer sets DeleteSelection on the DeployBookmark instance
            // that the new settings object already holds. The legends are not passed.
            return
                new TreeNodeDesignerServerLayout(new ControlSettingsServerLayout(nextPropStore.FunctionId)
                {
                    DeployBookmark = { DeleteSelection = MeterOverloadDisplayMode.StandardColor}
                });
        }
    }

    [Export(typeof(StoreLayoutServerLayout))]
    public class RegistryInvokerServerLayout : StoreLayoutServerLayout
    {
        protected internal override Type LoadPage => typeof(PulseParameter);

        protected override TemplateServerLayout SearchPartition(CommandLoaderServerLayout nextPropStore)
        {
            return
                new WindowTreeServerLayout(new WindowTreeServerLayout.EditorTokenServerLayout(nextPropStore.FunctionId, nextPropStore.Legends, default(AutoSection), false));
        }
    }

    [Export(typeof(StoreLayoutServerLayout))]
    public class TreeNodeLayoutServerLayout : StoreLayoutServerLayout
    {
        protected internal override Type LoadPage => typeof(StringParameter);


        protected override TemplateServerLayout SearchPartition(CommandLoaderServerLayout nextPropStore)
        {
            return
                new OptionsDesignerServerLayout(new OptionsDesignerServerLayout.ProcessTokenServerLayout(nextPropStore.FunctionId, nextPropStore.Legends, default(AutoSection), ""));

        }
    }
    #endregion
    
}
