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
    }
}
