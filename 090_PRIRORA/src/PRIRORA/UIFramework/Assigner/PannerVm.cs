/*
 * Builds one panner's controls, registers them as children, and groups the six graph controls into
 * three PanGraphViewModel instances, one per pair of axes. The graphs share controls:
 * GraphLeftRight/GraphWidth feed both the XY and XZ graphs, GraphBottomTop/GraphHeight feed both
 * XZ and YZ, and GraphFrontRear/GraphDepth are the vertical pair in XY but the horizontal pair in
 * YZ. Each PanGraphViewModel subscribes to its controls' events, so one change to a shared control
 * refreshes every graph that holds it. LoadInScope later binds each control to its name in an
 * assigner scope and disposes that scope when done.
 */
using System;
using System.Collections.Generic;
using Assigner;
using PRIRORA.NetworkTypes;

namespace PRIRORA.UIFramework.Assigner
{
    public class PannerVm : ContainerViewModel, ILoadsInAssignerScope
    {
        #region Private members

        /// <summary>
        /// Whether this panner has per strip controls
        /// </summary>
        protected readonly bool m_perStrip;

        #endregion


        #region Construction / Initialization

        /// <summary>
        /// perStrip false (the default) also creates the pan shortcut controls; true leaves
        /// PanShortcuts null.
        /// </summary>
        public PannerVm(bool perStrip = false)
        {
            m_perStrip = perStrip;

            // Each property is assigned inside the argument list, so it is set and registered as a
            // child in the same expression. All graph controls must exist before the graph view
            // models are built below.
            AddChildren(
                ResetPan = new LedSwitchAssignerControlViewModel(),

                LeftRight = new SelectableRealAssignerControlData(),
                Width = new SelectableRealAssignerControlData(),
                Divergence = new SelectableRealAssignerControlData(),
                FrontRear = new SelectableRealAssignerControlData(),
                Depth = new SelectableRealAssignerControlData(),
                FrontRearDivergence = new SelectableRealAssignerControlData(),
                LfeGain = new SelectableRealAssignerControlData(),
                BottomTop = new SelectableRealAssignerControlData(),
                Height = new SelectableRealAssignerControlData(),

                FeedLfeOnly = new LedSwitchAssignerControlViewModel(),

                GraphLeftRight = new RealAssignerControlViewModel(),
                GraphWidth = new RealAssignerControlViewModel(),
                GraphFrontRear = new RealAssignerControlViewModel(),
                GraphDepth = new RealAssignerControlViewModel(),
                GraphBottomTop = new RealAssignerControlViewModel(),
                GraphHeight = new RealAssignerControlViewModel(),

                Select = new LedSwitchAssignerControlViewModel()
            );

            // Only a panner without per-strip controls gets shortcuts, and the shortcuts act on
            // the LeftRight control created above.
            if (!m_perStrip)
            {
                AddChildren(
                    PanShortcuts = new PanShortcutsViewModel(LeftRight)
                );
            }

            // The four arguments are horizontal position, horizontal spread, vertical position and
            // vertical spread, in that order; this graph is LeftRight against FrontRear.
            XyPanGraphVm = (new PanGraphViewModel(GraphLeftRight, GraphWidth, GraphFrontRear, GraphDepth));
            // Reuses the same LeftRight/Width objects as the XY graph, so both graphs react to the
            // same changes.
            XzPanGraphVm = (new PanGraphViewModel(GraphLeftRight, GraphWidth, GraphBottomTop, GraphHeight));
            // FrontRear/Depth move from the vertical slot (XY) to the horizontal slot here.
            YzPanGraphVm = (new PanGraphViewModel(GraphFrontRear, GraphDepth, GraphBottomTop, GraphHeight));

            // The select switch starts lit.
            Select.BoolLedState = true;
        }
        #endregion


        #region ILoadsInAssignerScope Members

        /// <summary>
        /// Takes ownership of the scope: the using block disposes it when loading ends, so the
        /// caller must not reuse it afterwards.
        /// </summary>
        public virtual void LoadInScope(AssignerScope assignerScope)
        {
            using (assignerScope)
            {
                // Null when the panner was built per strip; otherwise the shortcuts load into the
                // same scope before it is disposed.
                if (PanShortcuts != null)
                    PanShortcuts.LoadInScope(assignerScope);

                // Each string is the name the scope uses to bind that control. Select is not in
                // this map, so this method gives it no binding.
                assignerScope.BuildAssignerControls(
                    new Dictionary<IBuildsAssignerControl, String>
                    {
                        {ResetPan, "ResetPan"},
                        {LeftRight, "LeftRight"},
                        {Width, "Width"},
                        {Divergence, "Divergence"},
                        {FrontRear, "FrontRear"},
                        {Depth, "Depth"},
                        {FrontRearDivergence, "FrontRearDivergence"},
                        {LfeGain, "LfeGain"},
                        {BottomTop, "BottomTop"},
                        {Height, "Height"},
                        {FeedLfeOnly, "FeedLfeOnly"},
                        {GraphLeftRight, "GraphLeftRight"},
                        {GraphWidth, "GraphWidth"},
                        {GraphFrontRear, "GraphFrontRear"},
                        {GraphDepth, "GraphDepth"},
                        {GraphBottomTop, "GraphBottomTop"},
                        {GraphHeight, "GraphHeight"}
                    }
                );
            }
        }
        #endregion


        #region Public Properties

        public LedSwitchAssignerControlViewModel ResetPan { get; private set; }

        public SelectableRealAssignerControlData LeftRight { get; private set; }
        public SelectableRealAssignerControlData Width { get; private set; }
        public SelectableRealAssignerControlData Divergence { get; private set; }
        public SelectableRealAssignerControlData FrontRear { get; private set; }
        public SelectableRealAssignerControlData Depth { get; private set; }
        public SelectableRealAssignerControlData FrontRearDivergence { get; private set; }
        public SelectableRealAssignerControlData LfeGain { get; private set; }
        public SelectableRealAssignerControlData BottomTop { get; private set; }
        public SelectableRealAssignerControlData Height { get; private set; }
        public LedSwitchAssignerControlViewModel FeedLfeOnly { get; private set; }

        public RealAssignerControlViewModel GraphLeftRight { get; private set; }
        public RealAssignerControlViewModel GraphWidth { get; private set; }
        public RealAssignerControlViewModel GraphFrontRear { get; private set; }
        public RealAssignerControlViewModel GraphDepth { get; private set; }
        public RealAssignerControlViewModel GraphBottomTop { get; private set; }
        public RealAssignerControlViewModel GraphHeight { get; private set; }

        /// <summary>
        /// XY MultiDimensional Pan graph VM
        /// </summary>
        public PanGraphViewModel XyPanGraphVm { get; private set; }

        /// <summary>
        /// XZ MultiDimensional Pan graph VM
        /// </summary>
        public PanGraphViewModel XzPanGraphVm { get; private set; }

        /// <summary>
        /// YZ MultiDimensional Pan graph VM
        /// </summary>
        public PanGraphViewModel YzPanGraphVm { get; private set; }

        /// <summary>
        /// Select switch
        /// </summary>
        public LedSwitchAssignerControlViewModel Select { get; private set; }

        /// <summary>
        /// Shortcut controls
        /// </summary>
        public PanShortcutsViewModel PanShortcuts { get; private set; }

        #endregion
    }
}
