using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Drawing;
using System.Drawing.Imaging;
using Oblano.Collector.Client.Models;

namespace Oblano.Collector.Client.Views.Windows
{
    /// <summary>
    /// Логика взаимодействия для OperationResultWindows.xaml
    /// </summary>
    public partial class OperationResultWindows : Window
    {
        #region Fields

        private bool detailVisibleRequired = false;
        private bool waitIfComplete = false;
        #endregion

        #region Construct and init

        public OperationResultWindows()
        {
            InitializeComponent();

            // The model is assigned as DataContext once here, so every binding in the XAML reads
            // this single instance.
            DataContext = Model;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Монитор состояния окна
        /// </summary>
        private OperationResultWindowModel Model { get; } = new OperationResultWindowModel();

        /// <summary>
        /// Признак ошибки операции
        /// </summary>
        private bool hasError = false;

        #endregion

        #region Functions

        /// <summary>
        /// Начать операцию
        /// </summary>
        public void Begin()
        {
            // The Done button stays collapsed while the operation runs and appears only in
            // Complete; the progress shows again, and an earlier error or details are forgotten.
            Model.ButtonVisible = Visibility.Collapsed;
            Model.ProgressVisible = Visibility.Visible;
            hasError = false;
            detailVisibleRequired = false;

            Show();
        }

        /// <summary>
        /// Начать операцию
        /// </summary>
        /// <param name="status">Статус</param>
        public void Begin(string status, bool locked = false, bool waitComplete = false)
        {
            // The lock state is written before Show so the window opens already in the requested
            // state.
            Model.Locked = locked;
            waitIfComplete = waitComplete;
            SetState(status);
            // Each new operation resets the icon to Information, clearing an Error icon from an
            // earlier run.
            SetIcon(SystemIcons.Information);

            Begin();
        }

        /// <summary>
        /// Блокировать операцию
        /// </summary>
        public void Lock()
        {
            if (!Model.Locked)
            {
                Model.Locked = true;
            }
        }

        /// <summary>
        /// Разблокировать операцию
        /// </summary>
        public void Unlock()
        {
            if (Model.Locked)
            {
                Model.Locked = false;
            }
        }

        /// <summary>
        /// Установить текущий статус
        /// </summary>
        /// <param name="status"></param>
        public void SetState(string status)
        {
            Model.State = status;
        }

        /// <summary>
        /// Установить текущий статус
        /// </summary>
        /// <param name="status"></param>
        public void SetState(string status, Icon icon)
        {
            SetState(status);
            SetIcon(icon);
        }

        /// <summary>
        /// Установить детальную информацию операции
        /// </summary>
        /// <param name="details"></param>
        public void SetDetails(object details)
        {
            // A null argument stores null, but the details link is still marked as required.
            Model.Details = details?.ToString();

            detailVisibleRequired = true;
        }

        /// <summary>
        /// Установить ошибку операции
        /// </summary>
        /// <param name="ex"></param>
        public void SetError(string status, Exception ex = null)
        {
            SetState(status);
            // Passing the exception to SetDetails makes its text (ToString) copyable, and the
            // details link appears on Complete even when ex is null.
            SetDetails(ex);

            SetIcon(SystemIcons.Error);

            // The flag is reset by the next Begin; until then the window stays visible after
            // Complete.
            hasError = true;
        }

        /// <summary>
        /// Вызывается при нажатии кнопки завершения
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnDoneButtonClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Завершение операции
        /// </summary>
        internal void Complete()
        {
            Unlock();

            Model.ProgressVisible = Visibility.Collapsed;
            Model.ButtonVisible = Visibility.Visible;

            // The copy and show links appear only if SetDetails or SetError was called during the
            // operation.
            Model.DetailLinkVisible = detailVisibleRequired ? Visibility.Visible : Visibility.Collapsed;

            // hide на основное окно не применился
            // Если закрыть фрейм, то он не будет восстановлен при следующем вызове                                                   
            if (!hasError && !waitIfComplete)
                Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// откуда-то иконки не подключаются, поэтому вытаскиваю по ресурсам
        /// </summary>
        /// <param name="icon"></param>
        public void SetIcon(Icon icon)
        {
            // The icon is converted to PNG in memory because WPF binds to an ImageSource, not a
            // System.Drawing Icon.
            using (Bitmap bitmap = icon.ToBitmap())
            {
                // The stream is left open because BitmapFrame.Create may read from it after this
                // method returns.
                MemoryStream stream = new MemoryStream();
                bitmap.Save(stream, ImageFormat.Png);
                stream.Position = 0;

                Model.Icon = BitmapFrame.Create(stream);                
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Вызывается при выборе показа деталей операции
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnDetailsShowClick(object sender, RoutedEventArgs e)
        {
            // Hidden is treated like Collapsed, so the first click from either state shows the
            // details.
            switch (Model.DetailsVisible)
            {
                case Visibility.Visible:
                    Model.DetailsVisible = Visibility.Collapsed;
                    break;
                case Visibility.Collapsed:
                    Model.DetailsVisible = Visibility.Visible;
                    break;
                case Visibility.Hidden:
                    Model.DetailsVisible = Visibility.Visible;
                    break;
            }
        }

        /// <summary>
        /// Вызывается при выборе копирования деталей операции
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnDetailsCopyClick(object sender, RoutedEventArgs e)
        {
            // Clipboard.SetText throws on null, so empty details are skipped.
            if (!string.IsNullOrEmpty(Model.Details))
                Clipboard.SetText(Model.Details);
        }

        #endregion

    }
}
