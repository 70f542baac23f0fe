/*
 * View model for an operation result window: status text, details, an icon, a lock flag and four
 * visibilities, all stored through SetProperty. It starts with a fixed in-progress message, with
 * details and button collapsed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Oblano.Collector.Client.Models
{
    class OperationResultWindowModel : Views.ViewModelBase
    {
        /// <summary>
        /// Shown until a caller replaces it with the result.
        /// </summary>
        private string _state = "Выполняется операция";
        private Visibility _detailsVisible = Visibility.Collapsed;
        private Visibility _buttonVisible = Visibility.Collapsed;
        private string _details;
        private bool _locked;
        private ImageSource _icon;
        /// <summary>
        /// No initializer, so this starts as default(Visibility), which is Visible (0). The
        /// progress indicator shows until it is set otherwise.
        /// </summary>
        private Visibility _progressVisible;
        /// <summary>
        /// Also starts as Visible through the enum default, unlike the two collapsed fields above.
        /// </summary>
        private Visibility _detailLinkVisible;

        public Visibility ButtonVisible
        {
            get { return _buttonVisible; }
            set { SetProperty(ref _buttonVisible, value); }
        }

        public Visibility DetailsVisible
        {
            get { return _detailsVisible; }
            set { SetProperty(ref _detailsVisible, value); }
        }

        public Visibility ProgressVisible
        {
            get { return _progressVisible; }
            set { SetProperty(ref _progressVisible, value); }
        }


        public Visibility DetailLinkVisible
        {
            get { return _detailLinkVisible; }
            set { SetProperty(ref _detailLinkVisible, value); }
        }

        public ImageSource Icon
        {
            get { return _icon; }
            set { SetProperty(ref _icon, value); }
        }

        public bool Locked
        {
            get { return _locked; }
            set { SetProperty(ref _locked, value); }
        }

        public string State
        {
            get { return _state; }
            set { SetProperty(ref _state, value); }
        }

        public string Details
        {
            get { return _details; }
            set { SetProperty(ref _details, value); }
        }
    }
}
