/*
 * Tracks which single selection control is currently selected and publishes that control's
 * DataContext through the FocusedDataContext dependency property. The protected handler
 * SelectionContentControl_IsSelectedChanged, once wired to the routed IsSelectedChanged event,
 * deselects the previously held control and stores the newly selected one. The private
 * SelectedControl setter subscribes to the held control's own IsSelectedChanged. When that control
 * is deselected by any path, the holder clears and FocusedDataContext becomes null.
 */
#region Using Directives

using System.Windows;
using System.Windows.Controls;
using PRIRORA.UtilsLib;

#endregion

namespace PRIRORA.WpfCustomControls
{
  public class FocusedContextControl : ContentControl
  {
    public static readonly DependencyProperty FocusedDataContextProperty = DependencyProperty.Register("FocusedDataContext", typeof (object), typeof (FocusedContextControl), new PropertyMetadata(null, (d, args) => ((FocusedContextControl) d).OnFocusedDataContextChanged(args)));

    public FocusedContextControl()
    {
    }

    public object FocusedDataContext
    {
      get { return GetValue(FocusedDataContextProperty); }
      set { SetValue(FocusedDataContextProperty, value); }
    }

    protected virtual void OnFocusedDataContextChanged(DependencyPropertyChangedEventArgs args)
    {
    }

    private SelectionContentControl selectedControl;
    private SelectionContentControl SelectedControl
    {
      get { return selectedControl; }
      set
      {
        // Returning early for the same control keeps the handler from being attached twice.
        if (selectedControl == value)
          return;
        if (selectedControl != null)
          selectedControl.IsSelectedChanged -= SelectedControl_IsSelectedChanged;
        selectedControl = value;
        if (selectedControl != null)
        {
          selectedControl.IsSelectedChanged += SelectedControl_IsSelectedChanged;
          FocusedDataContext = selectedControl.DataContext;
        }
        else
          FocusedDataContext = null;
      }
    }

    private void SelectedControl_IsSelectedChanged(object sender, RoutedEventArgs routedEventArgs)
    {
      var selectionControl = SelectedControl;
      if (selectionControl != null && !selectionControl.IsSelected)
      {
        SelectedControl = null;
      }
    }

    protected void SelectionContentControl_IsSelectedChanged(object sender, RoutedEventArgs e)
    {
      var temp = (e.OriginalSource) as SelectionContentControl;
      // The routed event must originate from a SelectionContentControl.
      PriroraAssert.Assert(temp != null);
      if (!temp.IsSelected)
        return;
      var temp2 = SelectedControl;
      if (temp == temp2)
        return;
      // If clearing IsSelected raises the old control's IsSelectedChanged, its handler sets
      // SelectedControl to null before the new control is stored.
      if (temp2 != null)
        temp2.IsSelected = false;
      SelectedControl = temp;
    }
  }
}
