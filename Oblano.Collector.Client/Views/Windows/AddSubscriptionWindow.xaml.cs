using System;
using System.Windows;
using Oblano.Collector.Client.Models;

namespace Oblano.Collector.Client.Views.Windows
{
    /// <summary>
    /// Ввод токена новой подписки
    /// </summary>
    public partial class AddSubscriptionWindow : Window
    {
        public AddSubscriptionWindow()
        {
            InitializeComponent();
            DataContext = Model;
        }

        private AddSubscriptionWndModel Model { get; } = new AddSubscriptionWndModel();

        internal Guid Token => Model.Token.Value;

        /// <summary>
        /// Closes only once a token has been entered.
        /// </summary>
        private void OnOkButtonClick(object sender, RoutedEventArgs e)
        {
            if (Model.Token.HasValue)
                DialogResult = true;
        }
    }
}
