using PRIRORA.UIFramework;
using Xunit;

namespace NetworkIO.Tests.Wpf
{
    // UIFramework's view models take Application.Current's dispatcher when made, and Mono has no
    // PresentationFramework, so they cannot be made here; the shared command is the non-visual part.
    public class UIFrameworkTests
    {
        [Fact]
        public void DoNothingCommandCannotExecuteSoItsControlsShowDisabled()
        {
            Assert.False(CommandHelper.DoNothingCommand.CanExecute(null));
        }
    }
}
