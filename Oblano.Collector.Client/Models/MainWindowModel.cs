/*
 * Main window view model holding the group and product collections, slots for hosted user
 * controls, the current selection and an update command. Settable properties store through
 * SetProperty. ProductDetailsVisible is computed from the selection rather than stored, so
 * SelectedProductHolder's setter announces it as well.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Oblano.Collector.Client.Views;
using Oblano.Collector.Client.Views.Controls;
using Oblano.Collector.Client.Views.Holders;
using Oblano.Shared.Contracts.Data.Resto;

namespace Oblano.Collector.Client.Models
{
    class MainWindowModel : Views.ViewModelBase
    {
        private UserControl _structureEditHolder;
        private UserControl _configurationTabContentHolder;
        private UserControl _status;
        private Oblano.Collector.Client.Views.Controls.ProductDetailsControl _productDetailsHandler;
        private FrontProductHolder _selectedProductHolder;
        private FrontGroupHolder _selectedGroup;
        private ObservableCollection<FrontProductHolder> _productSource;
        private ObservableCollection<FrontProductHolder> _selectedProductSource;
        private ObservableCollection<FrontGroupHolder> _groupSource;

        public ObservableCollection<FrontGroupHolder> Categories
        {
            get { return _groupSource; }
            set { SetProperty(ref _groupSource, value); }
        }

        public ObservableCollection<FrontProductHolder> Products
        {
            get { return _productSource; }
            set { SetProperty(ref _productSource, value); }
        }

        public UserControl StructureEditControl
        {
            get { return _structureEditHolder; }
            set { SetProperty(ref _structureEditHolder, value); }
        }

        public UserControl ConfigurationTabContent
        {
            get { return _configurationTabContentHolder; }
            set { SetProperty(ref _configurationTabContentHolder, value); }
        }

        public UserControl Status
        {
            get { return _status; }
            set { SetProperty(ref _status, value); }
        }

        public ProductDetailsControl ProductDetails
        {
            get { return _productDetailsHandler; }
            set { SetProperty(ref _productDetailsHandler, value); }
        }

        public FrontGroupHolder SelectedGroup
        {
            get { return _selectedGroup; }
            set { SetProperty(ref _selectedGroup, value); }
        }


        /// <summary>
        /// Returns Visible when a product holder is selected and Collapsed when the selection is
        /// null. It has no setter, so its change notice comes only from SelectedProductHolder's
        /// setter.
        /// </summary>
        public Visibility ProductDetailsVisible
        {
            get
            {
                if (_selectedProductHolder != null)
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// A plain auto-property, so replacing the command raises no change notification and
        /// bindings keep the old one.
        /// </summary>
        public RelayCommand UpdateCommand { get; set; }

        public FrontProductHolder SelectedProductHolder
        {
            get { return _selectedProductHolder; }
            set
            {
                SetProperty(ref _selectedProductHolder, value);
                // Raised on every set, whatever SetProperty decides. Without it the details
                // panel's visibility would not follow the selection.
                OnPropertyChanged("ProductDetailsVisible");
            }
        }

        /// <summary>
        /// Get-only collection whose instance stays fixed; only its items change.
        /// </summary>
        public ObservableCollection<ServiceSubscriptionHolder> Subscriptions { get; } = new ObservableCollection<ServiceSubscriptionHolder>();

        /// <summary>
        /// Holds the collection obtained from ClientContext.ServiceEntities.Devices when the model
        /// is constructed.
        /// </summary>
        public ObservableCollection<ServiceDeviceHolder> ServiceDevices { get; } = ClientContext.ServiceEntities.Devices;
        /// <summary>
        /// A separate fixed collection, distinct from Products and from the unused backing field
        /// above.
        /// </summary>
        public ObservableCollection<FrontProductHolder> SelectedProducts { get; } = new ObservableCollection<FrontProductHolder>();
    }
}
