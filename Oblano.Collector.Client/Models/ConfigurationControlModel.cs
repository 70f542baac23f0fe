/*
 * View models for a configuration view: a tree of subscription holders and the editor control
 * shown beside it, both set through SetProperty. FrontEntityConfigurationModel adds nothing to
 * ViewModelBase.
 */
using System.Collections.ObjectModel;
using System.Windows.Controls;
using Oblano.Collector.Client.Views;
using Oblano.Collector.Client.Views.Controls;
using Oblano.Collector.Client.Views.Holders;

namespace Oblano.Collector.Client.Models
{
    class ConfigurationControlModel : ViewModelBase
    {
        /// <summary>
        /// Get-only, so the instance never changes and bindings see only item additions and
        /// removals.
        /// </summary>
        public ObservableCollection<object> MainConfigSections { get; } = new ObservableCollection<object>();


        private ObservableCollection<ServiceSubscriptionHolder> _source;
        public ObservableCollection<ServiceSubscriptionHolder> TreeSource
        {
            get { return _source; }
            set { SetProperty(ref _source, value); }
        }

        private UserControl _SelectedEditor;
        public UserControl Editor
        {
            get { return _SelectedEditor; }
            set { SetProperty(ref _SelectedEditor, value); }
        }
    }

    class FrontEntityConfigurationModel : ViewModelBase

    {
    }
}
