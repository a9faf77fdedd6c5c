/*
 * Runs one drag of a source element, from the first move to release, with either mouse or touch
 * input, inside the WPF window that holds the source. The constructor does three things: it finds
 * eligible drop targets in the source's drag-drop group by asking the source and target drop
 * commands, it adds a hidden preview adorner, and it hooks the move and end events. Moves must
 * pass a 10-unit threshold before the drag starts. After that, each move repositions the preview
 * and picks the eligible target under the pointer. Release, lost mouse capture, or the window
 * losing activation or moving all lead to RemoveAdornerAndDetachEvents, which runs the commands
 * for the last target, resets the attached flags and raises DragEnded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace PRIRORA.WpfCustomControls.PriroraDragDrop
{
    public class DragOperation
    {
        /// <summary>
        /// This is the distance in window content units that the pointer must move, strictly
        /// beyond, along X or Y before the drag starts. With an anchor at (100,100), a move to
        /// (110,100) is ignored and a move to (111,100) starts the drag.
        /// </summary>
        private const int DragThreshold = 10;

        private readonly FrameworkElement _dragSource;
        private readonly List<FrameworkElement> _elementsToDrag;
        private readonly bool _isTouchDrag;

        private AdornerLayer _adornerLayer;
        private Window _dragSourceWindow;
        private FrameworkElement _dragSourceWindowContent;

        private DragOperationVisualFeedbackAdorner _feedbackControl;

        /// <summary>
        /// Holds the eligible target currently under the pointer, or null. HandleCommands reads it
        /// when the drag ends, so it decides whether the drop succeeds or is aborted.
        /// </summary>
        private FrameworkElement _lastDropTarget;
        /// <summary>
        /// Pointer position in the window content's coordinates: the anchor while waiting for the
        /// threshold, then the latest position.
        /// </summary>
        private Point _lastPosition;

        /// <summary>
        /// Stays true until the first mouse move records the anchor; the mouse-up handler sets it
        /// back.
        /// </summary>
        private bool _positionIsFirstEvent = true;
        /// <summary>
        /// Holds the subset of _potentialDropTargets whose IsEligibleDropTarget flag is set. It is
        /// searched in list order for the target under the pointer.
        /// </summary>
        private List<FrameworkElement> _possibleDropTargets;
        /// <summary>
        /// Holds the group members marked as drop targets, before the command checks.
        /// </summary>
        private List<FrameworkElement> _potentialDropTargets;

        /// <summary>
        /// Stays set until the threshold is first passed. BeginDragOperation does its one-time
        /// setup only while it is set.
        /// </summary>
        private bool _waitingForDragOperationTreshold;

        public DragOperation(FrameworkElement dragSource, List<FrameworkElement> elementsToDrag, bool isTouchDrag = false)
        {
            _dragSource = dragSource;
            _elementsToDrag = elementsToDrag;
            _isTouchDrag = isTouchDrag;

            _waitingForDragOperationTreshold = true;

            // The adorner and window content are set up before any event is hooked, so the move
            // handlers can use _feedbackControl and _dragSourceWindowContent.
            InitializeVisualFeedbackAdorner();

            // Touch drags follow manipulation events. Mouse drags additionally end when the source
            // loses mouse capture.
            if (_isTouchDrag)
            {
                _dragSource.ManipulationDelta += OnDragMove;
                _dragSource.ManipulationCompleted += OnDragEnd;
            }
            else
            {
                _dragSource.MouseMove += OnDragMove;
                _dragSource.MouseUp += OnDragEnd;
                _dragSource.LostMouseCapture += OnDragSourceOnLostMouseCapture;
            }

            // Eligibility is computed once per operation; CanExecute results that change during
            // the drag are not rechecked until the drop.
            SetPossibleDropTargets();
        }

        private void OnDragSourceOnLostMouseCapture(object sender, RoutedEventArgs routedEventArgs)
        {
            Destroy();
        }

        public event EventHandler DragEnded;

        /// <summary>
        /// Clears the current target first. The following HandleCommands then sees no target,
        /// raises DropAbortedEvent and runs no command.
        /// </summary>
        public void Destroy()
        {
            ReevaluateShowingDropTargets();
            RemoveAdornerAndDetachEvents();
        }

        /// <summary>
        /// Walks up the visual parents recursively, starting at the parent of child. Returns the
        /// first Window found, or null when the root is reached without one.
        /// </summary>
        public static Window GetParentWindow(DependencyObject child)
        {
            var parentObject = VisualTreeHelper.GetParent(child);

            if (parentObject == null)
            {
                return null;
            }

            return parentObject as Window ?? GetParentWindow(parentObject);
        }

        /// <summary>
        /// Falls back to the application's main window when the source sits in no Window's visual
        /// tree. The adorner goes on the layer for the window content and stays hidden until the
        /// threshold is passed.
        /// </summary>
        private void InitializeVisualFeedbackAdorner()
        {
            _dragSourceWindow = GetParentWindow(_dragSource);

            if (_dragSourceWindow == null)
            {
                _dragSourceWindow = Application.Current.MainWindow;
            }

            _dragSourceWindowContent = _dragSourceWindow.Content as FrameworkElement;
            _adornerLayer = AdornerLayer.GetAdornerLayer(_dragSourceWindowContent);

            _feedbackControl = new DragOperationVisualFeedbackAdorner(_dragSourceWindowContent, _elementsToDrag)
            {
                Visibility = Visibility.Hidden
            };

            _adornerLayer.Add(_feedbackControl);
            // Deactivating or moving the window cancels the drag through Destroy.
            _dragSourceWindow.Deactivated += OnDragSourceWindowDeactivated;
            _dragSourceWindow.LocationChanged += OnDragSourceWindowLocationChanged;
        }

        /// <summary>
        /// The null check makes a repeated call a no-op. The window handlers are detached together
        /// with the adorner.
        /// </summary>
        private void DestroyVisualFeedbackAdorner()
        {
            if (_feedbackControl != null)
            {
                _adornerLayer.Remove(_feedbackControl);
                _feedbackControl = null;

                _dragSourceWindow.Deactivated -= OnDragSourceWindowDeactivated;
                _dragSourceWindow.LocationChanged -= OnDragSourceWindowLocationChanged;
            }
        }

        private void OnDragSourceWindowDeactivated(object sender, EventArgs eventArgs)
        {
            Destroy();
        }

        private void OnDragSourceWindowLocationChanged(object sender, EventArgs eventArgs)
        {
            Destroy();
        }

        /// <summary>
        /// Leaves both lists null when the source has no drag-drop group. A member becomes eligible
        /// if either the source command or its own target command can execute for this source and
        /// target pair; both checks receive the same DropCommandArgs values.
        /// </summary>
        private void SetPossibleDropTargets()
        {
            var dragDropGroup = PriroraDragDrop.GetDragDropGroup(_dragSource);

            if (dragDropGroup == null)
            {
                return;
            }

            var sourceDropCommand = PriroraDragDrop.GetSourceDropCommand(_dragSource);
            var sourceDropCommandParameter = PriroraDragDrop.GetSourceDropCommandParameter(_dragSource);

            _potentialDropTargets = dragDropGroup.GroupMembers.Where(PriroraDragDrop.GetIsDropTarget).ToList();

            foreach (var dropTarget in _potentialDropTargets)
            {
                var dropCommand = PriroraDragDrop.GetTargetDropCommand(dropTarget);
                var dropCommandParameter = PriroraDragDrop.GetTargetDropCommandParameter(dropTarget);

                var sourceDropCommandIsAllowed = false;
                var targetDropCommandIsAllowed = false;

                if (sourceDropCommand != null)
                {
                    sourceDropCommandIsAllowed = sourceDropCommand.CanExecute(this,
                        new DropCommandArgs(_dragSource, dropTarget, sourceDropCommandParameter, dropCommandParameter));
                }

                if (dropCommand != null)
                {
                    targetDropCommandIsAllowed =
                        dropCommand.CanExecute(this, new DropCommandArgs(_dragSource, dropTarget, sourceDropCommandParameter, dropCommandParameter));
                }

                if (sourceDropCommandIsAllowed || targetDropCommandIsAllowed)
                {
                    // Only ever sets the flag to true here. RemoveAdornerAndDetachEvents clears it
                    // for the eligible targets.
                    PriroraDragDrop.SetIsEligibleDropTarget(dropTarget, true);
                }
            }

            // Filters by the attached flag rather than by the results computed in the loop above.
            _possibleDropTargets = _potentialDropTargets.Where(PriroraDragDrop.GetIsEligibleDropTarget).ToList();
        }

        /// <summary>
        /// Ignores moves unless the source holds mouse capture. The first move records the anchor.
        /// While waiting, a move more than DragThreshold from the anchor along either axis starts
        /// the drag; after that, every move updates the position.
        /// </summary>
        private void OnDragMove(object sender, MouseEventArgs args)
        {
            if (Mouse.Captured != _dragSource)
            {
                return;
            }

            var position = Mouse.GetPosition(_dragSourceWindowContent);

            if (_positionIsFirstEvent)
            {
                _lastPosition = Mouse.GetPosition(_dragSourceWindowContent);
                _positionIsFirstEvent = false;
            }

            if (_waitingForDragOperationTreshold)
            {
                if (position.X < _lastPosition.X - DragThreshold || position.X > _lastPosition.X + DragThreshold ||
                    position.Y < _lastPosition.Y - DragThreshold || position.Y > _lastPosition.Y + DragThreshold)
                {
                    _lastPosition = Mouse.GetPosition(_dragSourceWindowContent);
                    BeginDragOperation();
                }
            }
            else
            {
                _lastPosition = Mouse.GetPosition(_dragSourceWindowContent);
                BeginDragOperation();
            }
        }

        /// <summary>
        /// Touch counterpart of the mouse handler. It tests the cumulative translation since the
        /// manipulation began, so no anchor is needed, and it converts the manipulation origin from
        /// source coordinates to window content coordinates for positioning.
        /// </summary>
        private void OnDragMove(object sender, ManipulationDeltaEventArgs args)
        {
            if (_waitingForDragOperationTreshold)
            {
                if (args.CumulativeManipulation.Translation.X > DragThreshold ||
                    args.CumulativeManipulation.Translation.X < -DragThreshold ||
                    args.CumulativeManipulation.Translation.Y > DragThreshold ||
                    args.CumulativeManipulation.Translation.Y < -DragThreshold)
                {
                    _lastPosition = _dragSource.TranslatePoint(args.ManipulationOrigin, _dragSourceWindowContent);
                    BeginDragOperation();
                }
            }
            else
            {
                _lastPosition = _dragSource.TranslatePoint(args.ManipulationOrigin, _dragSourceWindowContent);
                BeginDragOperation();
            }
        }

        /// <summary>
        /// On the first call only, it marks the listed elements as undergoing a drag. In a Single
        /// mode group it also sets IsDragAllowed to true on the source and false on every other
        /// member. Every call then shows and moves the preview and updates the current target.
        /// </summary>
        private void BeginDragOperation()
        {
            if (_waitingForDragOperationTreshold)
            {
                var elementsToDrag = PriroraDragDrop.GetElementsToDragList(_dragSource);
                if (elementsToDrag != null)
                {
                    foreach (var element in elementsToDrag)
                    {
                        PriroraDragDrop.SetIsUndergoingDrag(element, true);
                    }
                }

                var dragDropGroup = PriroraDragDrop.GetDragDropGroup(_dragSource);
                if (dragDropGroup != null && dragDropGroup.Mode == DragDropGroupMode.Single)
                {
                    foreach (var element in dragDropGroup.GroupMembers)
                    {
                        PriroraDragDrop.SetIsDragAllowed(element, _dragSource.Equals(element));
                    }
                }

                _waitingForDragOperationTreshold = false;
            }

            DisplayFeedbackAdorner();
            ReevaluateShowingDropTargets(GetPossibleDropTargetElementBeneathFeedbackAdorner());
        }

        /// <summary>
        /// The preview is drawn at GetScaleFactor, so the offset uses the scaled size to center it
        /// on the pointer. For example, with ActualWidth 200, ActualHeight 80 and scale 0.5 at
        /// pointer (300,200), the top-left goes to (250,180).
        /// </summary>
        private void DisplayFeedbackAdorner()
        {
            if (!_feedbackControl.IsVisible)
            {
                _feedbackControl.Visibility = Visibility.Visible;
            }

            var currentDraggedElementPosition = new Point(_lastPosition.X - _feedbackControl.ActualWidth * _feedbackControl.GetScaleFactor() / 2d,
                _lastPosition.Y - _feedbackControl.ActualHeight * _feedbackControl.GetScaleFactor() / 2d);

            _feedbackControl.UpdatePosition(currentDraggedElementPosition);
            // Makes the layer query GetDesiredTransform again, which applies the stored position.
            _adornerLayer.Update(_feedbackControl.AdornedElement);
        }

        /// <summary>
        /// Does nothing when the target is unchanged, so CurrentDropTargetChanged fires only on a
        /// real change. Called with no argument, it clears the current target.
        /// </summary>
        private void ReevaluateShowingDropTargets(FrameworkElement newPossibleDropTarget = null)
        {
            if (Equals(newPossibleDropTarget, _lastDropTarget))
            {
                return;
            }

            if (_lastDropTarget != null)
            {
                PriroraDragDrop.SetIsCurrentDropTarget(_lastDropTarget, false);
            }

            _lastDropTarget = newPossibleDropTarget;

            if (_lastDropTarget != null)
            {
                PriroraDragDrop.SetIsCurrentDropTarget(_lastDropTarget, true);
            }

            OnCurrentDropTargetChanged(_lastDropTarget);
        }

        /// <summary>
        /// Converts the pointer position into each eligible target's coordinates and returns the
        /// first target whose bounds contain it, edges included. With overlapping targets, list
        /// order decides; null means no target is under the pointer.
        /// </summary>
        private FrameworkElement GetPossibleDropTargetElementBeneathFeedbackAdorner()
        {
            foreach (var target in _possibleDropTargets)
            {
                var relativePosition = _dragSourceWindowContent.TranslatePoint(_lastPosition, target);

                if (relativePosition.X >= 0 && relativePosition.Y >= 0 && relativePosition.X <= target.ActualWidth && relativePosition.Y <= target.ActualHeight)
                {
                    return target;
                }
            }

            return null;
        }

        /// <summary>
        /// Mouse release ends the drag and resets the anchor flag.
        /// </summary>
        private void OnDragEnd(object sender, MouseButtonEventArgs e)
        {
            RemoveAdornerAndDetachEvents();
            _positionIsFirstEvent = true;
        }

        private void OnDragEnd(object sender, ManipulationCompletedEventArgs e)
        {
            RemoveAdornerAndDetachEvents();
        }

        /// <summary>
        /// Order matters here. HandleCommands runs before anything clears _lastDropTarget. The
        /// LostMouseCapture handler is detached before ReleaseMouseCapture, so releasing capture
        /// does not re-enter Destroy.
        /// </summary>
        private void RemoveAdornerAndDetachEvents()
        {
            var elementsToDrag = PriroraDragDrop.GetElementsToDragList(_dragSource);
            if (elementsToDrag != null)
            {
                foreach (var element in elementsToDrag)
                {
                    PriroraDragDrop.SetIsUndergoingDrag(element, false);
                }
            }

            HandleCommands();

            if (_isTouchDrag)
            {
                _dragSource.ManipulationDelta -= OnDragMove;
                _dragSource.ManipulationCompleted -= OnDragEnd;
                _dragSource.ReleaseAllTouchCaptures();
            }
            else
            {
                _dragSource.MouseMove -= OnDragMove;
                _dragSource.MouseUp -= OnDragEnd;
                _dragSource.LostMouseCapture -= OnDragSourceOnLostMouseCapture;
                _dragSource.ReleaseMouseCapture();
            }

            var dragDropGroup = PriroraDragDrop.GetDragDropGroup(_dragSource);
            // Restores dragging on every group member after a Single mode drag.
            if (dragDropGroup != null && dragDropGroup.Mode == DragDropGroupMode.Single)
            {
                foreach (var element in dragDropGroup.GroupMembers)
                {
                    PriroraDragDrop.SetIsDragAllowed(element, true);
                }
            }

            DestroyVisualFeedbackAdorner();

            // Clears the eligibility flags so the flag filter in a later operation's
            // SetPossibleDropTargets does not pick these targets up.
            foreach (var item in _possibleDropTargets)
            {
                PriroraDragDrop.SetIsEligibleDropTarget(item, false);
            }

            _potentialDropTargets.Clear();
            _possibleDropTargets.Clear();

            OnDragEnded();
        }

        /// <summary>
        /// With no target, it raises DropAbortedEvent on the source. Otherwise it runs the source
        /// command and then the target command, each only if its CanExecute passes again with fresh
        /// args. It then raises DropSuccessfulEvent on the target with the drag source as event
        /// source, and clears the current target.
        /// </summary>
        private void HandleCommands()
        {
            var dropTarget = _lastDropTarget;

            if (dropTarget == null)
            {
                _dragSource.RaiseEvent(new RoutedEventArgs(PriroraDragDrop.DropAbortedEvent));

                return;
            }

            var sourceDropCommand = PriroraDragDrop.GetSourceDropCommand(_dragSource);
            var sourceDropCommandParameter = PriroraDragDrop.GetSourceDropCommandParameter(_dragSource);
            var dropCommandParameter = PriroraDragDrop.GetTargetDropCommandParameter(dropTarget);

            if (sourceDropCommand != null)
            {
                var args = new DropCommandArgs(_dragSource, dropTarget, sourceDropCommandParameter, dropCommandParameter);

                if (sourceDropCommand.CanExecute(this, args))
                {
                    sourceDropCommand.Execute(this, args);
                }
            }

            var dropCommand = PriroraDragDrop.GetTargetDropCommand(dropTarget);

            if (dropCommand != null)
            {
                var args = new DropCommandArgs(_dragSource, dropTarget, sourceDropCommandParameter, dropCommandParameter);

                if (dropCommand.CanExecute(this, args))
                {
                    dropCommand.Execute(this, args);
                }
            }

            dropTarget.RaiseEvent(new RoutedEventArgs(PriroraDragDrop.DropSuccessfulEvent, _dragSource));

            ReevaluateShowingDropTargets();
        }

        /// <summary>
        /// Passes the drag source, not this operation, as the sender.
        /// </summary>
        protected virtual void OnDragEnded()
        {
            var handler = DragEnded;

            if (handler != null)
            {
                handler(_dragSource, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Static, so every listener hears target changes from all operations. The sender is the
        /// new target, or null when there is none.
        /// </summary>
        public static event EventHandler CurrentDropTargetChanged;

        private static void OnCurrentDropTargetChanged(FrameworkElement currentDropTarget)
        {
            var handler = CurrentDropTargetChanged;

            if (handler != null)
            {
                handler(currentDropTarget, EventArgs.Empty);
            }
        }
    }
}
