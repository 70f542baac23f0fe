/*
 * Shows the status model that the controllers report into while they load at startup.
 */
using System.Windows;
using Oblano.Collector.Client.Models;

namespace Oblano.Collector.Client.Views.Windows
{
    /// <summary>
    /// Заставка на время загрузки
    /// </summary>
    public partial class SplashWindow : Window
    {
        internal SplashWindow(SplashScreenModel model)
        {
            InitializeComponent();
            DataContext = model;
        }
    }
}
