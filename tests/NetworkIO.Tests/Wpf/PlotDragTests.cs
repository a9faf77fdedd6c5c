using System;
using System.Windows;
using PRIRORA.WpfCustomControls.PlotManipulation;
using Xunit;

namespace NetworkIO.Tests.Wpf
{
    /// <summary>A drag on a plot becomes the value change along the plot's travel (up counts positive).</summary>
    public class PlotDragTests
    {
        [Fact]
        public void DragProjectsOntoTravel()
        {
            var drag = new Vector(10, -4);

            Assert.Equal(5, drag.ToScalar(Travel.Horizontal), 9);
            Assert.Equal(2, drag.ToScalar(Travel.Vertical), 9);
            Assert.Equal(14 / Math.Sqrt(2) * 0.5, drag.ToScalar(Travel.Incline), 9);
            Assert.False(new Vector(3, 3).AnyChangeInPosition(Travel.Incline));
            Assert.True(new Vector(0, -1).AnyChangeInPosition(Travel.Vertical));
        }
    }
}
