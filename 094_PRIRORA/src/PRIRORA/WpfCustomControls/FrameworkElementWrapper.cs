/*
 * Base for a visual wrapper whose hosted content a derived class builds in CreateVisual. Each
 * instance asks one shared HostedVisualCreator, built with the alternative dispatcher, to run
 * CreateHostedVisual. That method keeps the created visual when it is a FrameworkElement. Later
 * size changes of the wrapper are passed on to that element through its own dispatcher.
 */
#region Using Directives

using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using PRIRORA.GUIUtils.DispatcherUtils;

#endregion

namespace PRIRORA.WpfCustomControls
{
  public abstract class FrameworkElementWrapper : VisualWrapper
  {
    private static readonly HostedVisualCreator s_visualCreator;

    static FrameworkElementWrapper()
    {
      s_visualCreator = new HostedVisualCreator(LocalDispatchers.Instance.AlternativeDispatcher);
    }

    protected FrameworkElementWrapper()
    {
      s_visualCreator.CreateVisualTargetHostedFrameworkElement(CreateHostedVisual, this);
    }

    public Dispatcher LocalDispatcher
    {
      get { return s_visualCreator.LocalDispatcher; }
    }

    private FrameworkElement hostedElement;

    private Visual CreateHostedVisual()
    {
      var visual = CreateVisual();
      hostedElement = visual as FrameworkElement;
      return visual;
    }

    protected abstract Visual CreateVisual();

    protected override void OnRenderSizeChanged(SizeChangedInfo e)
    {
      // The hosted element belongs to its own dispatcher, so its size is set through BeginInvoke
      // rather than directly from this thread.
      hostedElement.Dispatcher.BeginInvoke((Action) (() =>
      {
        hostedElement.Width = e.NewSize.Width;
        hostedElement.Height = e.NewSize.Height;
      }));
    }
  }
}
