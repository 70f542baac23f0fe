/*
 * Binds the settings tab to the subscription tree and swaps the editor pane by the kind of tree
 * node selected. Adding a subscription asks for a token in a dialog, sends it to the remote
 * configuration service, then reloads the subscription tree. A failure in either call goes to
 * App.OnError.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Oblano.Collector.Client.Models;
using Oblano.Collector.Client.Views.Holders;
using Oblano.Collector.Client.Views.Windows;

namespace Oblano.Collector.Client.Views.Controls
{
    /// <summary>
    /// Вкладка настроек: дерево подписок и редактор выбранного элемента
    /// </summary>
    public partial class ConfigurationControl : UserControl
    {
        public ConfigurationControl()
        {
            InitializeComponent();
            DataContext = Model;
        }

        /// <summary>
        /// The tree source is read from ClientContext.Subscriptions once, when the control is
        /// created.
        /// </summary>
        private ConfigurationControlModel Model { get; } = new ConfigurationControlModel { TreeSource = ClientContext.Subscriptions.Source };

        private void OnSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            switch (e.NewValue)
            {
                case ServiceSubscriptionHolder subscription:
                    Model.Editor = new SubscriptionEditor(subscription);
                    break;
                // A device without a config gets no editor, the same as any other node.
                case ServiceDeviceHolder device when device.Config != null:
                    Model.Editor = new DeviceConfigEditor(device.Config);
                    break;
                default:
                    Model.Editor = null;
                    break;
            }
        }

        private async void OnAddSubscriptionClick(object sender, RoutedEventArgs e)
        {
            var window = new AddSubscriptionWindow { Owner = Window.GetWindow(this) };
            // A cancelled dialog leaves everything as it was.
            if (window.ShowDialog() != true)
                return;
            try
            {
                await ClientContext.Remote.Config.AddSubscription(window.Token);
                // The tree is refreshed only after the remote add succeeded, so it then includes
                // the new subscription.
                await ClientContext.Subscriptions.Update();
            }
            catch (Exception ex)
            {
                App.OnError(ex, "Ошибка добавления подписки");
            }
        }
    }
}
