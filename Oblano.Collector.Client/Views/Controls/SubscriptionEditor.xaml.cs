/*
 * Code-behind for a subscription editor control. The internal constructor binds the given
 * subscription holder as DataContext; the public one leaves DataContext unset.
 */
using System.Windows.Controls;
using Oblano.Collector.Client.Views.Holders;

namespace Oblano.Collector.Client.Views.Controls
{
    /// <summary>
    /// Логика взаимодействия для SubscriptionEditor.xaml
    /// </summary>
    public partial class SubscriptionEditor : UserControl
    {
        public SubscriptionEditor()
        {
            InitializeComponent();
        }

        internal SubscriptionEditor(ServiceSubscriptionHolder holder)
        {
            InitializeComponent();
            DataContext = holder;
        }
    }
}
