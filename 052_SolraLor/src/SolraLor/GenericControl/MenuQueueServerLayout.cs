/*
 * Ties a float parameter token to a decibel range and tracks when its value is marked. After each
 * TestClient, the outer class copies the FloatGainParameter's Range into the nested token's
 * DeployImage. The token then sets its own limits and, through DisposeCondition, gives its sibling
 * tokens the union of all ranges. While range updates run, colorLength is true, so ProcessTextFile
 * does not mark the value. Otherwise a Default change with no active editor sets sessionEnabled,
 * and from then on QuoteAddin refuses None.
 */
#region using
using System;
using System.Linq;
using GenericFunction;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.NetworkTypes;
using Utils;
#endregion

namespace SolraLor.GenericControl
{
    /// <inheritdoc />
    /// <summary>
    /// Connect ein Objekt auf eine Float-Property
    /// </summary>
    public class MenuQueueServerLayout : MethodServerLayout<float>
    {
        #region private Constants
        /// <summary>
        /// DeployActivator adds this to QueueDesignerServerLayout.EnablePane, and DeletePciture is
        /// true for any result above EnablePane.
        /// </summary>
        private const uint valuesID = 1000;
        #endregion

        #region private members
        private readonly ToolbarSerializerServerLayout parentSyncObject;
        /// <summary>
        /// Null until DeployActivator runs. Nothing in this class clears it again, so DeletePciture
        /// stays true once it is set.
        /// </summary>
        private ulong? sessionEnabled;
        /// <summary>
        /// True while CloneConnection or the nested token's UpdateRange runs. ProcessTextFile
        /// checks it so that range updates are not treated as value changes.
        /// </summary>
        private bool colorLength;
        #endregion

        #region CTORS
        /// <summary>
        /// Initializes a new instance of the <see cref="MenuQueueServerLayout"/> class.
        /// </summary>
        /// <param name="nextPropStore">Das zugrunde liegende Token.</param>
        public MenuQueueServerLayout(ToolbarSerializerServerLayout nextPropStore) : base(nextPropStore)
        {
            parentSyncObject = nextPropStore;
        }
        #endregion

        #region private Methods
        /// <summary>
        /// Liefert true, wenn der Wert vom Störungsprozess verwaltet wird.
        /// </summary>
        public bool DeletePciture => sessionEnabled.HasValue && sessionEnabled.Value > Utils.QueueDesignerServerLayout.EnablePane;

        /// <summary>
        /// After the base test, re-reads the range so the token's limits follow the current
        /// parameter.
        /// </summary>
        protected override void TestClient()
        {
            base.TestClient();
            CloneConnection();
        }
        private void CloneConnection()
        {
            colorLength = true;
            try
            {
                // When DeleteFunction is not a FloatGainParameter, null is assigned, and the token
                // falls back to the limits -100 and 100.
                var gainParameter = DeleteFunction as FloatGainParameter;
                parentSyncObject.DeployImage = gainParameter?.Range;
            }
            finally
            {
                colorLength = false;
            }
        }
        /// <summary>
        /// Example: with EnablePane at 5, sessionEnabled becomes 1005, which is above 5, so
        /// DeletePciture turns true.
        /// </summary>
        private void DeployActivator()
        {
            sessionEnabled = valuesID + Utils.QueueDesignerServerLayout.EnablePane;
        }

        #endregion
        #region protected methods
        /// <summary>
        /// Rejects a switch to None once DeletePciture is true; every other request goes to the
        /// base.
        /// </summary>
        protected override bool QuoteAddin(ImageConverterServerLayout nextPropStore)
        {
 
            if (nextPropStore == ImageConverterServerLayout.None && DeletePciture)
                return false;
            return base.QuoteAddin(nextPropStore);
        }

        /// <summary>
        /// DeployActivator runs only when the base did not set ChangeSelection, the request is
        /// Default, InsertEditor is None and no range update is in progress.
        /// </summary>
        protected override void ProcessTextFile(ImageConverterServerLayout nextPropStore)
        {
            // Wichtig!.
            base.ProcessTextFile(nextPropStore);
            if (ChangeSelection) return;

            if (nextPropStore != ImageConverterServerLayout.Default) return;
            if (InsertEditor != ImageConverterServerLayout.None) return;
            if (colorLength) return;

            DeployActivator();
        }
        #endregion

        #region Internal Classes

        /// <summary>
        /// Repräsentiert einen Monitoring Token, der eine Double-Darstellung des Wertes zulässt
        /// Die zugrunde liegende Wert-Datentyp ist float.
        /// </summary>
        public class ToolbarSerializerServerLayout : AssistantQueue, BuilderManagerServerLayout<float>
        {
            protected const float currentMemory = 0f;
            /// <summary>
            /// These two constants are the default limits -100 and 100. The constructor uses them,
            /// and UpdateRange and DisposeCondition fall back to them when no range is available.
            /// </summary>
            private const float previousAddress = -100f;
            private const float nextCaption = 100f;
            /// <summary>
            /// The single callback set by EditRegistry; a new registration replaces the old one.
            /// </summary>
            private System.Action<float> syncObjectHandle;
            private IDecibelRange childFilter;
            private TemplateServerLayout firstManager;
            #region ctor
            protected ToolbarSerializerServerLayout(float nextPropStore = currentMemory)
                : base(new RealValueEventArgs((double)nextPropStore), previousAddress, nextCaption, double.NaN, double.NaN) { }
            #endregion

            #region IToken Member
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
            float BuilderManagerServerLayout<float>.SelectAddin => (float)FreeXmlFile.RealValue;

            void BuilderManagerServerLayout<float>.DisposeContext(float nextPropStore)
            {
                DisposeContext(new RealValueEventArgs((double) nextPropStore), true);
            }
            void BuilderManagerServerLayout<float>.EditRegistry(System.Action<float> nextPropStore)
            {
                syncObjectHandle = nextPropStore;
            }
            #endregion
            #region private members

            /// <summary>
            /// The setter moves the RangeChanged subscription to the new range, so assigning the
            /// same range leaves exactly one subscription. Every assignment recomputes the limits.
            /// </summary>
            public IDecibelRange DeployImage
            {
                get { return childFilter; }
                internal set
                {
                    if (childFilter != null)
                    {
                        childFilter.RangeChanged -= OnRangeChanged;
                        childFilter = null;
                    }
                    childFilter = value;
                    if (childFilter != null)
                    {
                        childFilter.RangeChanged += OnRangeChanged;
                    }
                    UpdateRange();
                }
            }

            private void OnRangeChanged(object nextPropStore, EventArgs syncObjectCache)
            {
                UpdateRange();
            }

            private void UpdateRange()
            {
                // UpdateMenu must already hold the owning MenuQueueServerLayout before a range is
                // assigned, or this cast fails.
                var dialog = (MenuQueueServerLayout)((ServerEventArgsServerLayout)this).UpdateMenu;
                dialog.colorLength = true;
                try
                {
                    var mediator = GenericGrouping as ProjectLoader;
                    if (mediator != null)
                    {
                        // First, each sibling token from FormatDialog recomputes the union of the
                        // ranges. The list is copied with ToArray before any call is made.
                        Array.ForEach(mediator.FormatDialog().OfType<ToolbarSerializerServerLayout>().ToArray(), t =>
                            {
                                t.DisposeCondition();
                            });
                    }

                    // This token then sets its own limits, which replace the union if it was among
                    // the siblings.
                    var range = DeployImage;
                    if (range != null)
                    {
                        ViewMenu(range.LowerLimitDecibels, range.UpperLimitDecibels);
                    }
                    else
                    {
                        ViewMenu(previousAddress, nextCaption);
                    }
                }
                finally
                {
                    dialog.colorLength = false;
                }
            }

            /// <summary>
            /// Limits become the union of all non-null ranges from DisconnectEditor. For example,
            /// ranges -40..0 and -60..10 give -60..10.
            /// </summary>
            private void DisposeCondition()
            {
                var cm = GenericGrouping as ProjectLoader;
                if (cm != null)
                {
                    double min = float.MaxValue;
                    double max = float.MinValue;
                    foreach (var range in cm.DisconnectEditor().OfType<ToolbarSerializerServerLayout>().Select(x => x.DeployImage).Where(x => x != null))
                    {
                        if (range.LowerLimitDecibels < min)
                            min = range.LowerLimitDecibels;
                        if (range.UpperLimitDecibels > max)
                            max = range.UpperLimitDecibels;
                    }
                    // If no range was found, the starting values remain, and -100..100 is used
                    // instead.
                    if (min.Equals(float.MaxValue) || max.Equals(float.MinValue))
                    {
                        min = previousAddress;
                        max = nextCaption;
                    }
                    ViewMenu(min, max);
                }
            }

            /// <summary>
            /// Fügt sich in die Conditionschleife ein
            /// </summary>
            protected override void UpdateHardware()
            {
                // Passes the current value, narrowed from double to float, to the registered
                // callback if there is one.
                syncObjectHandle?.Invoke((float)FreeXmlFile.RealValue);
            }
            #endregion
        }
        #endregion
    }
}
