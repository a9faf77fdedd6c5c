using System;
using PRIRORA.DanteStageBox.Driver.Models;
using PRIRORA.DanteStageBoxGUI.ViewModels;
using PRIRORA.IODevice.ClientControl;
using PRIRORA.NetworkTypes.IODevice;
using Xunit;

namespace NetworkIO.Tests.DanteStageBoxGUI
{
    /// <summary>
    /// 022's stage box view models. A view model's constructor takes WPF's dispatcher, which Mono
    /// lacks: the handlers run, the view models only compile.
    /// </summary>
    [Collection("Console")]
    public class StageBoxViewModelTests
    {
        /// <summary>The four handlers, registered in one call as 062's PackageSite registers them.</summary>
        private static readonly Lazy<ClassificationsHandler[]> Handlers = new Lazy<ClassificationsHandler[]>(() =>
        {
            var handlers = new ClassificationsHandler[]
            {
                new SixteenInStageBoxClassificationHandler(), new CompensatedSixteenInStageBoxViewModel.ClassificationHandler(),
                new EightInOutStageBoxClassificationHandler(), new CompensatedEightInOutStageBoxViewModel.ClassificationHandler()
            };
            ClassificationHandlerContainer.Instance.RegisterClassificationsHandlers(handlers);
            return handlers;
        });

        /// <summary>Each handler claims exactly the classification its model's 019 driver reports.</summary>
        [Theory]
        [InlineData(0, typeof(UncompensatedSixteenInClassification))]
        [InlineData(1, typeof(CompensatedSixteenInClassification))]
        [InlineData(2, typeof(UncompensatedEightInOutClassification))]
        [InlineData(3, typeof(CompensatedEightInOutClassification))]
        public void EachHandlerClaimsTheClassificationOfItsModelsDriver(int handler, Type driverClassification)
        {
            var expected = (Classification)Activator.CreateInstance(driverClassification);

            Assert.Equal(expected, Assert.Single(Handlers.Value[handler].HandledClassifications));
        }
    }
}
