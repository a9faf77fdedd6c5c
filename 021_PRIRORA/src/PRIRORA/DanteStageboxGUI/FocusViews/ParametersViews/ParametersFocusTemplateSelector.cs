/*
 * Chooses the focus template for a parameters item. A single-channel view model gets
 * ChannelTemplate, and a channel-pair view model gets ChannelPairTemplate; both templates are
 * assigned from outside through the properties. When the matching template is unset, or the item
 * fits neither interface, the base DataTemplateSelector is used, which returns null.
 */
using System.Windows;
using System.Windows.Controls;
using PRIRORA.TempestDante.IODevice.ViewModels;
using IChannelPairVm = PRIRORA.TempestDante.IODevice.ViewModels.IChannelPairVm;
using IChannelVm = PRIRORA.TempestDante.IODevice.ViewModels.IChannelVm;

namespace PRIRORA.DanteStageboxGUI.FocusViews.ParametersViews
{
    public class ParametersFocusTemplateSelector : DataTemplateSelector
    {
        public ParametersFocusTemplateSelector()
        {
        }

        private DataTemplate _channelTemplate;
        public DataTemplate ChannelTemplate
        {
            get { return _channelTemplate; }
            set { _channelTemplate = value; }
        }

        private DataTemplate _channelPairTemplate;
        public DataTemplate ChannelPairTemplate
        {
            get { return _channelPairTemplate; }
            set { _channelPairTemplate = value; }
        }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // IChannelVm is tested first, so an item implementing both interfaces gets
            // ChannelTemplate; a null template lets the item fall through to the pair check.
            if ((item is IChannelVm) && (ChannelTemplate != null))
            {
                return ChannelTemplate;
            }

            if ((item is IChannelPairVm) && (ChannelPairTemplate != null))
            {
                return ChannelPairTemplate;
            }

            return base.SelectTemplate(item, container);
        }
    }
}
