/*
 * One view model builds an export list from all subscription items. The other exposes a settable
 * status string as an IStateNotifier.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Oblano.Collector.Client.Views.Holders;

namespace Oblano.Collector.Client.Models
{
    class ProductExportWindowModel : Views.ViewModelBase
    {
        public ObservableCollection<ServiceStoreExportHolder> Source
        {
            get
            {
                // Rebuilt on every read by flattening each subscription's Items into new holders,
                // so changes to a returned collection are lost on the next read.
                return new ObservableCollection<ServiceStoreExportHolder>( ClientContext.Subscriptions.Source
                    .SelectMany(x => x.Items).Select(x=>new ServiceStoreExportHolder(x.Entity)));            
            }
        }
    }

    class SplashScreenModel: Views.ViewModelBase, Common.IStateNotifier
    {
        private string _statusHolder;

        public void UpdateStatus(string status)
        {
            Status = status;
        }

        public string Status
        {
            get { return _statusHolder; }
            set { SetProperty(ref _statusHolder, value); }
        }
    }
}
