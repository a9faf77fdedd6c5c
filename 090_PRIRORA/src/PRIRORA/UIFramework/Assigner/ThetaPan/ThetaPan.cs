using System.Windows.Input;
using PRIRORA.NetworkTypes;
using PRIRORA.Utils;

namespace PRIRORA.UIFramework.Assigner.ThetaPan
{
    /// <summary>Represents the graph type for Theta Pan (2+5.0/7.0).</summary>
    public class ThetaPanGraphViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        #region --- Private Fields ---

        /// <summary>
        /// Appended to the scope passed to LoadInScope so owned controls are built under this
        /// prefix, for example "Graph." then "Angle"; an empty prefix builds them directly under
        /// the passed scope.
        /// </summary>
        protected readonly string m_ctrlPrefix;
        private readonly RealAssignerControlViewModel m_panAngle;
        /// <summary>
        /// True only when this graph created the control itself, in which case LoadInScope builds
        /// it; a control passed in by the caller is never built here.
        /// </summary>
        private readonly bool m_ownsPanAngle;
        private readonly RealAssignerControlViewModel m_panSpread;
        private readonly bool m_ownsPanSpread;
        private readonly RealAssignerControlViewModel m_panWidth;
        private readonly bool m_ownsPanWidth;
        protected readonly LedAssignerControlViewModel m_hasRearPanWidth;
        private readonly bool m_ownsHasRearPanWidth;

        private readonly ThetaPanGraphSourceViewModel m_sourceL;
        private readonly ThetaPanGraphSourceViewModel m_sourceR;
        private readonly ThetaPanGraphSourceViewModel m_sourceLs;
        private readonly ThetaPanGraphSourceViewModel m_sourceRs;

        private readonly ThetaPanGraphSourceArcViewModel m_sourceArc;

        private ICommand m_startProcessingInputCommand;
        private ICommand m_stopProcessingInputCommand;

        #endregion

        /// <summary>Gets the pan angle control.</summary>
        public RealAssignerControlViewModel PanAngle
            => m_panAngle;

        /// <summary>Gets the pan spread control.</summary>
        public RealAssignerControlViewModel PanSpread
            => m_panSpread;

        /// <summary>Gets the pan width control.</summary>
        public RealAssignerControlViewModel PanWidth
            => m_panWidth;

        /// <summary>Gets the view model for the left source.</summary>
        public ThetaPanGraphSourceViewModel SourceL
            => m_sourceL;

        /// <summary>Gets the view model for the right source.</summary>
        public ThetaPanGraphSourceViewModel SourceR
            => m_sourceR;

        /// <summary>Gets the view model for the left surround source.</summary>
        public ThetaPanGraphSourceViewModel SourceLs
            => m_sourceLs;

        /// <summary>Gets the view model for the right surround source.</summary>
        public ThetaPanGraphSourceViewModel SourceRs
            => m_sourceRs;

        /// <summary>Gets the start and end angle of the focus arc.</summary>
        public ThetaPanGraphSourceArcViewModel SourceArc
            => m_sourceArc;

        #region --- Commands ---

        /// <summary>
        ///     Gets a command that causes the view model to start processing realtime audio metering information. (Note:
        ///     Just the audio metering!)
        /// </summary>
        public ICommand StartProcessingInputCommand
        {
            get => m_startProcessingInputCommand;
            private set => m_startProcessingInputCommand = value;
        }

        /// <summary>
        ///     Gets a command that causes the view model to stop processing realtime audio metering information. (Note:
        ///     Just the audio metering!)
        /// </summary>
        public ICommand StopProcessingInputCommand
        {
            get => m_stopProcessingInputCommand;
            private set => m_stopProcessingInputCommand = value;
        }

        #endregion

        /// <summary>
        /// Runs after the fields are set, so both commands exist before the view can bind to them.
        /// </summary>
        private void InitialiseCommands()
        {
            StartProcessingInputCommand = new AttachedCommandBehavior.SimpleCommand {ExecuteDelegate = ExecuteStartProcessingInput};
            StopProcessingInputCommand = new AttachedCommandBehavior.SimpleCommand {ExecuteDelegate = ExecuteStopProcessingInput};
        }

        /// <summary>Causes the view model to start processing realtime audio metering information.</summary>
        protected virtual void StartProcessingInput()
        {
            PanAngle.Value.StartProcessingInput();
            PanSpread.Value.StartProcessingInput();
            PanWidth.Value.StartProcessingInput();
        }

        /// <summary>Causes the view model to stop processing realtime audio metering information.</summary>
        protected virtual void StopProcessingInput()
        {
            PanAngle.Value.StopProcessingInput();
            PanSpread.Value.StopProcessingInput();
            PanWidth.Value.StopProcessingInput();
        }

        /// <summary>
        ///     Constructs a new <see cref="ThetaPanGraphViewModel"/> with the specified pan angle, pan spread and pan
        ///     width <see cref="AssignerControlViewModel"/>s.
        /// </summary>
        /// <param name="panAngle">The pan angle <see cref="AssignerControlViewModel"/>.</param>
        /// <param name="panSpread">The pan spread <see cref="AssignerControlViewModel"/>.</param>
        /// <param name="panWidth">The pan width <see cref="AssignerControlViewModel"/>.</param>
        /// <param name="hasRearPanWidth">
        ///     The rear pan width enable <see cref="AssignerControlViewModel"/>.
        /// </param>
        /// <param name="ctrlPrefix">
        ///     The assigner prefix for how this is being used in production. Useful for seeking paths.
        /// </param>
        public ThetaPanGraphViewModel(RealAssignerControlViewModel panAngle = null,
                                      RealAssignerControlViewModel panSpread = null,
                                      RealAssignerControlViewModel panWidth = null,
                                      LedAssignerControlViewModel hasRearPanWidth = null,
                                      string ctrlPrefix = "")
        {
            // A null argument means this graph creates, adds as a child and later builds its own
            // control, so the graph always has all four controls to read.
            if (panAngle == null)
            {
                AddChildren(panAngle = new RealAssignerControlViewModel());
                m_ownsPanAngle = true;
            }

            if (panSpread == null)
            {
                AddChildren(panSpread = new RealAssignerControlViewModel());
                m_ownsPanSpread = true;
            }

            if (panWidth == null)
            {
                AddChildren(panWidth = new RealAssignerControlViewModel());
                m_ownsPanWidth = true;
            }

            if (hasRearPanWidth == null)
            {
                AddChildren(hasRearPanWidth = new LedAssignerControlViewModel());
                m_ownsHasRearPanWidth = true;
            }

            m_panAngle = panAngle;
            m_panSpread = panSpread;
            m_panWidth = panWidth;
            m_hasRearPanWidth = hasRearPanWidth;

            m_ctrlPrefix = ctrlPrefix;

            m_sourceL = new ThetaPanGraphSourceViewModel();
            m_sourceR = new ThetaPanGraphSourceViewModel();
            m_sourceLs = new ThetaPanGraphSourceViewModel();
            m_sourceRs = new ThetaPanGraphSourceViewModel();

            m_sourceArc = new ThetaPanGraphSourceArcViewModel();

            InitialiseCommands();

            // Spread only affects the layout through its input value; angle and width also change
            // it through validity, and width also through its display mode.
            PanAngle.Value.InputValueChanged += UpdateSources;
            PanAngle.OutputValidityChanged += UpdateSources;

            PanSpread.Value.InputValueChanged += UpdateSources;

            PanWidth.Value.InputValueChanged += UpdateSources;
            PanWidth.OutputValidityChanged += UpdateSources;
            PanWidth.DisplayAsChanged += UpdateSources;

            m_hasRearPanWidth.BoolStateChanged += UpdateSources;

            // Sets the initial layout so the sources reflect the controls before any change event
            // arrives.
            UpdateSources();
        }

        /// <summary>Clamps the specified angle to +/-180.0.</summary>
        /// <param name="angle">The angle.</param>
        /// <returns>The angle clamped to +/-180.0.</returns>
        private static double ClampAngle(double angle)
        {
            if (angle < -180)
            {
                return -180;
            }

            if (angle > 180)
            {
                return 180;
            }

            return angle;
        }

        private static double ToDisplayAngle(double angle)
            => angle;

        private void UpdateSources(object sender = null, System.EventArgs e = null)
        {
            // With no valid pan angle nothing can be placed, so every source and the arc are
            // cleared, which makes each source report IsValid false.
            if (PanAngle.OutputValid != OutputValidity.Valid)
            {
                SourceL.Angle = SourceR.Angle = SourceLs.Angle = SourceRs.Angle = null;
                SourceArc.StartAngle = SourceArc.EndAngle = null;
                SourceArc.SoundfieldIsInverted = false;
                return;
            }

            double num1 = PanAngle.Value.InputValue;

            // A valid width lays out the sources as fixed offsets scaled by width; otherwise the
            // spread value places L and R either side of the angle.
            if (PanWidth.OutputValid == OutputValidity.Valid)
            {
                // Width counts only when shown as a percentage; in any other display mode the
                // scale is 0 and all sources fall on the pan angle. For example, 50 percent gives
                // a scale of 0.5, so L and R sit at -22.5 and +22.5 from the angle.
                double scale = PanWidth.DisplayAs == DisplayAs.Percent
                                   ? PanWidth.Value.InputValue * 0.01
                                   : 0;

                SourceL.Angle = ToDisplayAngle(ClampAngle(-45.0 * scale) + num1);
                SourceR.Angle = ToDisplayAngle(ClampAngle(45.0 * scale) + num1);

                // The rear sources are shown only when rear pan width is on; otherwise they are
                // cleared and the arc ends at L and R.
                if (m_hasRearPanWidth.BoolLedState)
                {
                    SourceLs.Angle = ToDisplayAngle(ClampAngle(-135.0 * scale) + num1);
                    SourceRs.Angle = ToDisplayAngle(ClampAngle(135.0 * scale) + num1);
                }
                else
                {
                    SourceLs.Angle = SourceRs.Angle = null;
                }

                // A negative width swaps the sides, so the arc is drawn from the right-hand source
                // to the left and marked as inverted.
                if (scale < 0)
                {
                    SourceArc.StartAngle = SourceRs.Angle ?? SourceR.Angle;
                    SourceArc.EndAngle = SourceLs.Angle ?? SourceL.Angle;
                    SourceArc.SoundfieldIsInverted = true;
                }
                else
                {
                    SourceArc.StartAngle = SourceLs.Angle ?? SourceL.Angle;
                    SourceArc.EndAngle = SourceRs.Angle ?? SourceR.Angle;
                    SourceArc.SoundfieldIsInverted = false;
                }
            }
            else
            {
                // Half the spread goes to each side, so a spread of 60 at an angle of 10 puts L at
                // -20 and R at 40.
                double spread = 0.5 * PanSpread.Value.InputValue;

                SourceL.Angle = ToDisplayAngle(num1 - spread);
                SourceR.Angle = ToDisplayAngle(num1 + spread);
                SourceLs.Angle = SourceRs.Angle = null;

                SourceArc.StartAngle = SourceL.Angle;
                SourceArc.EndAngle = SourceR.Angle;
                SourceArc.SoundfieldIsInverted = false;
            }
        }

        public virtual void LoadInScope(AssignerScope assignerScope)
        {
            var scope = assignerScope.Extend(m_ctrlPrefix);
            if (m_ownsPanAngle)
            {
                scope.BuildAssignerControl(PanAngle, "Angle");
            }

            if (m_ownsPanSpread)
            {
                scope.BuildAssignerControl(PanSpread, "Spread");
            }

            if (m_ownsPanWidth)
            {
                scope.BuildAssignerControl(PanWidth, "Width");
            }

            if (m_ownsHasRearPanWidth)
            {
                scope.BuildAssignerControl(m_hasRearPanWidth, "HasRearPanWidth");
            }
        }

        private void ExecuteStartProcessingInput(object parameter)
        {
            StartProcessingInput();
        }

        private void ExecuteStopProcessingInput(object parameter)
        {
            StopProcessingInput();
        }
    }

    /// <summary>
    /// One source point on the graph; a null angle means the source is hidden.
    /// </summary>
    public class ThetaPanGraphSourceViewModel : ViewModel
    {
        private double? m_angle;

        /// <summary>Gets or sets the angle.</summary>
        public double? Angle
        {
            get => m_angle;
            set
            {
                // The change is raised only when the value really differs, including null to a
                // value and back, and IsValid is raised only when it flips.
                if (!(m_angle?.Equals(value) ?? value == null))
                {
                    var oldIsValid = IsValid;
                    m_angle = value;
                    OnPropertyChanged();

                    if (IsValid != oldIsValid)
                    {
                        OnPropertyChanged(nameof(IsValid));
                    }
                }
            }
        }

        public bool IsValid
            => Angle != null;
    }
}
