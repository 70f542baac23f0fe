/*
 * Binds the catalog tree and product list to the assortment controller's sources, and builds the
 * product card and the configuration tab. Selecting a group passes it to both the model and the
 * controller, then reloads that group. Selecting list rows copies them into the model's selected
 * products. Export, removal and receipt loading each ask for input in a modal dialog first;
 * cancelling it skips the call. The remote call then goes through Run, which reports the outcome
 * in a result window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Oblano.Collector.Client.Models;
using Oblano.Collector.Client.Views;
using Oblano.Collector.Client.Views.Controls;
using Oblano.Collector.Client.Views.Holders;
using Oblano.Collector.Client.Views.Windows;
using Oblano.Shared.Contracts.Data.Common;

namespace Oblano.Collector.Client
{
    /// <summary>
    /// The catalog with its export ticks, the export to the stores, the receipts load and the configuration tab.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            Model.Categories = ClientContext.AssortmentController.GroupSource;
            Model.Products = ClientContext.AssortmentController.ProductSource;
            Model.ProductDetails = new ProductDetailsControl();
            Model.ConfigurationTabContent = new ConfigurationControl();
            // The refresh updates the assortment first and the subscriptions second, awaiting each
            // before the next starts.
            Model.UpdateCommand = new RelayCommand(async _ =>
            {
                await ClientContext.AssortmentController.Update();
                await ClientContext.Subscriptions.Update();
            });
            DataContext = Model;
        }

        private MainWindowModel Model { get; } = new MainWindowModel();

        private async void OnGroupSelected(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Only group nodes are handled; selecting any other tree item leaves the current group
            // as it was.
            if (!(e.NewValue is FrontGroupHolder group))
                return;
            Model.SelectedGroup = group;
            ClientContext.AssortmentController.SelectedGroup = group;
            // The controller is given the group before Update runs, so the reload works on that
            // group.
            await ClientContext.AssortmentController.Update(group);
        }

        private void OnProductsSelected(object sender, SelectionChangedEventArgs e)
        {
            // The card is bound to the model's single selected product before the multi-selection
            // list is rebuilt.
            Model.ProductDetails.DataContext = Model.SelectedProductHolder;
            // The list is cleared and refilled from the ListView on every change, so it always
            // mirrors the current selection; items that are not product holders are skipped.
            Model.SelectedProducts.Clear();
            foreach (var product in ((ListView)sender).SelectedItems.OfType<FrontProductHolder>())
                Model.SelectedProducts.Add(product);
        }

        /// <summary>
        /// The selected products, or without a selection the catalog's ticked ones, go to the chosen stores.
        /// </summary>
        private async void OnExportClick(object sender, RoutedEventArgs e)
        {
            // A null list means the store dialog was not confirmed, so nothing is sent.
            var stores = ChooseStores();
            if (stores != null)
                await Run("Выгрузка товаров", () => ClientContext.ExportController.BeginExport(stores, SelectedProducts()));
        }

        private async void OnRemoveClick(object sender, RoutedEventArgs e)
        {
            var stores = ChooseStores();
            if (stores != null)
                await Run("Удаление товаров", () => ClientContext.ExportController.BeginRemoveProductAsync(stores, SelectedProducts()));
        }

        private async void OnReceiptsLoadClick(object sender, RoutedEventArgs e)
        {
            var window = new ManualReceiptLoadWindow { Owner = this };
            // The dates entered in the dialog bound the import, and its single result is wrapped
            // in an array so Run treats it like the export results.
            if (window.ShowDialog() == true)
                await Run("Загрузка чеков", async () => new[] { await ClientContext.Remote.Export.ImportDocuments(window.From, window.To) });
        }

        private List<Guid> ChooseStores()
        {
            var window = new ProductExportWindow { Owner = this };
            // Returns the ids of the stores ticked in the dialog, or null when it was cancelled or
            // closed.
            return window.ShowDialog() == true ? window.Result().Select(x => x.Entity.Id).ToList() : null;
        }

        private List<Guid> SelectedProducts()
        {
            // With nothing selected, the controller receives null rather than an empty list.
            return Model.SelectedProducts.Any() ? Model.SelectedProducts.Select(x => x.Entity.Id).ToList() : null;
        }

        /// <summary>
        /// Shows the operation in a result window, with the messages of what failed.
        /// </summary>
        private static async Task Run(string operation, Func<Task<IEnumerable<ExchangeTaskResult>>> call)
        {
            var window = new OperationResultWindows();
            window.Begin(operation, true, true);
            try
            {
                var results = (await call()).ToList();
                // A result whose Messages is null adds nothing, so SelectMany does not fail on it.
                var messages = results.SelectMany(x => x.Messages ?? Enumerable.Empty<string>()).ToList();
                // Done only if every result is completed; an empty result list also counts as
                // done. Example: two results, one not completed, shows the error state.
                if (results.All(x => x.IsCompleted))
                    window.SetState(operation + ": выполнено");
                else
                    window.SetError(operation + ": завершено с ошибками");
                if (messages.Any())
                    window.SetDetails(string.Join(Environment.NewLine, messages));
            }
            catch (Exception ex)
            {
                // An exception thrown by the call replaces the state with an error that carries
                // the exception.
                window.SetError(operation + ": ошибка", ex);
            }
            // Complete runs both after a normal finish and after a caught exception.
            window.Complete();
        }
    }
}
