/*
 * Gives an abstract device view model fixed sets of fan, PSU and temperature-sensor child view
 * models, sized by counts that a subclass passes to the constructor. Each set is built by the base
 * class's BuildCollection helper from a factory that stamps the number it is handed onto a new
 * item. Each set is exposed as a read-only observable collection tagged with an
 * AssignableComponent label, then registered with the base through AddChildren.
 */
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.UIFramework.Assigner.Annotations;
using System.Collections.ObjectModel;

namespace PRIRORA.SB_16_12.ViewModels
{
    public abstract class SB_16_12_ViewModel : PRIRORA.TempestDante.IODevice.ViewModels.DanteDeviceViewModel, PRIRORA.TempestDante.IODevice.ViewModels.IHasFans, PRIRORA.TempestDante.IODevice.ViewModels.IHasPsus
    {
        [PRIRORA.UIFramework.Assigner.Annotations.AssignableComponent("Fans")]
        public System.Collections.ObjectModel.ReadOnlyObservableCollection<PRIRORA.TempestDante.IODevice.ViewModels.FanViewModel> Fans { get; private set; }
        [PRIRORA.UIFramework.Assigner.Annotations.AssignableComponent("PSUs")]
        public System.Collections.ObjectModel.ReadOnlyObservableCollection<PRIRORA.TempestDante.IODevice.ViewModels.PsuViewModel> Psus { get; private set; }
        [PRIRORA.UIFramework.Assigner.Annotations.AssignableComponent("Temperatures")]
        public System.Collections.ObjectModel.ReadOnlyObservableCollection<PRIRORA.TempestDante.IODevice.ViewModels.TemperatureSensorViewModel> TemperatureSensors { get; private set; }
        /// <summary>
        /// Each count goes straight to BuildCollection, so what a zero or negative count produces
        /// depends on that helper.
        /// </summary>
        protected SB_16_12_ViewModel(int fanCount, int psuCount, int temperatureSensorCount)
        {
            this.Fans = PRIRORA.TempestDante.IODevice.ViewModels.DanteDeviceViewModel.BuildCollection<PRIRORA.TempestDante.IODevice.ViewModels.FanViewModel>(fanCount, (number) => new PRIRORA.TempestDante.IODevice.ViewModels.FanViewModel
            {
                Number = number,
            });
            this.Psus = PRIRORA.TempestDante.IODevice.ViewModels.DanteDeviceViewModel.BuildCollection<PRIRORA.TempestDante.IODevice.ViewModels.PsuViewModel>(psuCount, (number) => new PRIRORA.TempestDante.IODevice.ViewModels.PsuViewModel
            {
                Number = number,
            });
            this.TemperatureSensors = PRIRORA.TempestDante.IODevice.ViewModels.DanteDeviceViewModel.BuildCollection<PRIRORA.TempestDante.IODevice.ViewModels.TemperatureSensorViewModel>(temperatureSensorCount, (number) => new PRIRORA.TempestDante.IODevice.ViewModels.TemperatureSensorViewModel
            {
                Number = number,
            });
            // Registration comes after construction because AddChildren receives the collection
            // objects themselves. Assigning a new collection to a property later would leave the
            // old one registered.
            base.AddChildren(this.Fans);
            base.AddChildren(this.Psus);
            base.AddChildren(this.TemperatureSensors);
        }
    }
}
