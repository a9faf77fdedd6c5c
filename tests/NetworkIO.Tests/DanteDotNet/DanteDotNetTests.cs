using DanteFacade.Domains;
using PRIRORA.DanteDotNet;
using Xunit;

namespace NetworkIO.Tests.DanteDotNet
{
    public class DanteDotNetTests
    {
        [Fact]
        public void TheDomainHandlerOnTheSharedRuntimeShowsItIsOutsideAManagedDomain()
        {
            var domainHandler = DanteAPI.DomainHandler;

            Assert.Same(domainHandler, DanteAPI.DomainHandler);
            Assert.Equal(DomainHandlerState.Disconnected, domainHandler.State);
            Assert.True(domainHandler.IsInUnmanagedDomain());
        }

        [Fact]
        public void TheBrowserDanteAPIStartsFindsAnEmptyNetworkAndStops()
        {
            var browser = DanteAPI.Browser;

            Assert.Empty(browser.Devices);
            Assert.Equal(0u, browser.NumDevices);
            Assert.True(browser.Stop());
        }
    }
}
