/*
 * Dialog that lists service stores from its model and, after OK, lets the caller take the stores
 * selected in the list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Oblano.Collector.Client.Models;
using Oblano.Collector.Client.Views.Holders;

namespace Oblano.Collector.Client.Views.Windows
{
    /// <summary>
    /// Логика взаимодействия для ProductExportWindow.xaml
    /// </summary>
    public partial class ProductExportWindow : Window
    {
        #region Construct and init

        public ProductExportWindow()
        {
            InitializeComponent();
            DataContext = Model;

            // Model.Source is given one store holder when the window is constructed.
            Model.Source.Add(new ServiceStoreExportHolder(new Shared.Contracts.Data.Service.ServiceStore() { Name = "asasd" }));
        }

        #endregion

        #region Properties

        /// <summary>
        /// Монитор состояния окна
        /// </summary>
        internal ProductExportWindowModel Model { get; } = new ProductExportWindowModel();

        #endregion

        #region Functions

        /// <summary>
        /// Reads the list's selection at call time and skips any item that is not a
        /// ServiceStoreExportHolder; with nothing selected, the sequence is empty.
        /// </summary>
        internal IEnumerable<ServiceStoreExportHolder> Result() => contentItems.SelectedItems.OfType<ServiceStoreExportHolder>();

        #endregion

        #region Events

        private void OnCancelButtonClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        /// <summary>
        /// Setting DialogResult closes a window opened with ShowDialog and hands true back to the
        /// caller.
        /// </summary>
        private void OnOkButtonClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        #endregion
    }
}
