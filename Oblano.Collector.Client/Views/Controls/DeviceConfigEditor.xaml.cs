using System.Windows.Controls;
using Oblano.Collector.Client.Views.Holders;

namespace Oblano.Collector.Client.Views.Controls
{
    /// <summary>
    /// Настройки устройства: с чем его чеки создаются во фронте
    /// </summary>
    public partial class DeviceConfigEditor : UserControl
    {
        internal DeviceConfigEditor(FrontEntityConfigHolder holder)
        {
            InitializeComponent();
            DataContext = holder;
        }
    }
}
