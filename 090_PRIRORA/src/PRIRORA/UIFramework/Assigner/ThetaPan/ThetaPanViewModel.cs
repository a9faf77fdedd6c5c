using System.Collections.Generic;

namespace PRIRORA.UIFramework.Assigner.ThetaPan
{
    /// <summary>
    /// Represents a generic Theta Pan (2+5.0/7.0) controller that also contains a graph, which owns its own
    /// <see cref="AssignerControlViewModel"/>s.
    /// </summary>
    public class ThetaPanViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        /// <summary>
        /// These flags decide whether the selectable and label view models exist; when a flag is
        /// false, its properties return null and LoadInScope skips them.
        /// </summary>
        private readonly bool m_createSelectableVms;
        private readonly bool m_createLabelVms;

        #region --- Selectable View Model Properties ---

        private readonly SelectableRealAssignerControlData m_angle;
        private readonly SelectableRealAssignerControlData m_spread;
        private readonly SelectableRealAssignerControlData m_width;
        private readonly SelectableRealAssignerControlData m_height;
        private readonly SelectableRealAssignerControlData m_bottomTop;

        #endregion

        #region --- Label View Model Properties ---

        private readonly LabelDisplayViewModel m_angleLabel;
        private readonly LabelDisplayViewModel m_spreadLabel;
        private readonly LabelDisplayViewModel m_widthLabel;
        private readonly LabelDisplayViewModel m_heightLabel;
        private readonly LabelDisplayViewModel m_bottomTopLabel;

        #endregion

        private readonly ThetaPan3DGraphViewModel m_graph;

        /// <summary>
        /// Constructs a new <see cref="ThetaPanViewModel"/> with the specified controls and flags for creating
        /// view models.
        /// </summary>
        /// <param name="createSelectableVms">The flag that determines if selectable view models should be created.</param>
        /// <param name="createLabelVms">The flag that determines if label view models should be created.</param>
        /// <param name="graphHeight">The height <see cref="AssignerControlViewModel"/>.</param>
        /// <param name="graphBottomTop">The bottom-top <see cref="AssignerControlViewModel"/>.</param>
        public ThetaPanViewModel(bool createSelectableVms, bool createLabelVms,
                                 RealAssignerControlViewModel graphHeight = null,
                                 RealAssignerControlViewModel graphBottomTop = null)
        {
            m_createSelectableVms = createSelectableVms;
            m_createLabelVms = createLabelVms;

            if (m_createSelectableVms)
            {
                AddChildren(m_angle = new SelectableRealAssignerControlData(),
                            m_spread = new SelectableRealAssignerControlData(),
                            m_width = new SelectableRealAssignerControlData(),
                            m_height = new SelectableRealAssignerControlData(),
                            m_bottomTop = new SelectableRealAssignerControlData());
            }

            if (m_createLabelVms)
            {
                AddChildren(m_angleLabel = new LabelDisplayViewModel(),
                            m_spreadLabel = new LabelDisplayViewModel(),
                            m_widthLabel = new LabelDisplayViewModel(),
                            m_heightLabel = new LabelDisplayViewModel(),
                            m_bottomTopLabel = new LabelDisplayViewModel());
            }

            // The graph gets only height and bottom-top from the caller, so it creates and builds
            // its own angle, spread, width and rear-width controls under the "Graph." prefix.
            AddChildren(m_graph = new ThetaPan3DGraphViewModel(graphHeight,
                                                               graphBottomTop,
                                                               ctrlPrefix: "Graph."));
        }

        /// <summary>Gets the selectable pan <see cref="AssignerControlViewModel"/>.</summary>
        public SelectableRealAssignerControlData Angle
            => m_angle;

        /// <summary>Gets the selectable pan spread <see cref="AssignerControlViewModel"/>.</summary>
        public SelectableRealAssignerControlData Spread
            => m_spread;

        /// <summary>Gets the selectable pan width <see cref="AssignerControlViewModel"/>.</summary>
        public SelectableRealAssignerControlData Width
            => m_width;

        /// <summary>Gets the selectable pan height <see cref="AssignerControlViewModel"/>.</summary>
        public SelectableRealAssignerControlData Height
            => m_height;

        /// <summary>Gets the selectable pan bottom-top <see cref="AssignerControlViewModel"/>.</summary>
        public SelectableRealAssignerControlData BottomTop
            => m_bottomTop;

        /// <summary>Gets the pan label view model.</summary>
        public LabelDisplayViewModel AngleLabel
            => m_angleLabel;

        /// <summary>Gets the pan spread label view model.</summary>
        public LabelDisplayViewModel SpreadLabel
            => m_spreadLabel;

        /// <summary>Gets the pan width label view model.</summary>
        public LabelDisplayViewModel WidthLabel
            => m_widthLabel;

        /// <summary>Gets the pan height label view model.</summary>
        public LabelDisplayViewModel HeightLabel
            => m_heightLabel;

        /// <summary>Gets the bottom-top label view model.</summary>
        public LabelDisplayViewModel BottomTopLabel
            => m_bottomTopLabel;

        /// <summary>Gets the graph view model.</summary>
        public ThetaPan3DGraphViewModel Graph
            => m_graph;

        public void LoadInScope(AssignerScope assignerScope)
        {
            // Scope passed down to third-party page should be Scope.<PageName>, so use prefix so all
            // controls/buttons are added to scope as Scope.<PageName>.ThetaPanner.<controlName> (which is unique).
            AssignerScope scope = assignerScope.Extend("ThetaPanner.");

            // Child controls are built first, which puts the graph's controls under
            // ThetaPanner.Graph.
            LoadAllScopedChildren(scope);

            if (m_createSelectableVms)
            {
                // Builds these only when they were created, because otherwise the properties are
                // null.
                scope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
                {
                    {Angle, "Angle"},
                    {Spread, "Spread"},
                    {Width, "Width"},
                    {Height, "Height"},
                    {BottomTop, "BottomTop"}
                });
            }

            if (m_createLabelVms)
            {
                scope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
                {
                    {AngleLabel, "AngleLabel"},
                    {SpreadLabel, "SpreadLabel"},
                    {WidthLabel, "WidthLabel"},
                    {HeightLabel, "HeightLabel"},
                    {BottomTopLabel, "BottomTopLabel"}
                });
            }
        }
    }
}
