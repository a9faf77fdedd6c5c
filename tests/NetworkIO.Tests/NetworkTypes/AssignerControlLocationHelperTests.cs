using System.Linq;
using PRIRORA.NetworkTypes;
using Xunit;

/// <summary>
/// The channel views a program offers: the first (application instance 1) always, the second only
/// where the options enable separate channel views.
/// </summary>
public class AssignerControlLocationHelperTests
{
    [Fact]
    public void TheFirstChannelViewIsAlwaysOfferedAndTheSecondOnlyWithSeparateViews()
    {
        var expected = PRIRORA.Options.Options.HasSeparateChannelViews
            ? new[] { AssignerControlLocation.ChannelView1, AssignerControlLocation.ChannelView2 }
            : new[] { AssignerControlLocation.ChannelView1 };

        Assert.Equal(expected, AssignerControlLocationHelper.GetChannelViewControlLocations().ToArray());
    }
}
