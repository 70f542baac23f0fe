/*
 * Dialog for choosing a date range for manual receipt loading. It preselects the last 30 days and
 * closes with DialogResult true only when the range passes validation.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Oblano.Collector.Client.Views.Windows
{
    /// <summary>
    /// Логика взаимодействия для ManualReceiptLoadWindow.xaml
    /// </summary>
    public partial class ManualReceiptLoadWindow : Window
    {
        /// <summary>
        /// A cleared picker falls back to the current moment, for both From and To.
        /// </summary>
        public DateTime From => valueStart.SelectedDate ?? DateTime.Now;

        public DateTime To => valueStop.SelectedDate ?? DateTime.Now;

        public ManualReceiptLoadWindow()
        {
            InitializeComponent();

            valueStart.SelectedDate = DateTime.Now.AddDays(-30);
            valueStop.SelectedDate = DateTime.Now;
        }

        private void OnButtonClick(object sender, RoutedEventArgs e)
        {
            if (From > To)
            {
                MessageBox.Show("Дата начала выборки не может превышать дату окончания", "Предупреждение",
                    MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            // TimeSpan.Days counts whole days only, so a range of 30 days and 23 hours still
            // passes, while 31 full days or more is rejected.
            if ((To - From).Days > 30)
            {
                MessageBox.Show("Диапазон выборки не может превышать 30 дней", "Предупреждение", MessageBoxButton.OK,
                    MessageBoxImage.Exclamation);
                return;
            }

            DialogResult = true;
        }

        private void OnCloseButtonClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
