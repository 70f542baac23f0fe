/*
 * Shows the selected product; the main window sets its data context each time the product
 * selection changes.
 */
using System.Windows.Controls;

namespace Oblano.Collector.Client.Views.Controls
{
    /// <summary>
    /// Карточка выбранного товара
    /// </summary>
    public partial class ProductDetailsControl : UserControl
    {
        public ProductDetailsControl()
        {
            InitializeComponent();
        }
    }
}
