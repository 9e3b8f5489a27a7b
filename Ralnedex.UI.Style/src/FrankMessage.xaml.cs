/*
 * Shows a borderless, draggable message window that stands in for the standard message box. The
 * constructor is private, so callers use the two static entry points. ShowSyncronous packs its
 * arguments into an object array for the private ShowDialog, which shows windows one at a time
 * behind a shared static lock and returns whether OK was pressed. Show picks the visible buttons
 * and the icon from the standard message-box enums and returns the clicked button. Every button
 * handler records its MessageBoxResult, sets DialogResult only when ProvideResult is on, and then
 * closes the window.
 */
namespace Ralnedex.UI.Style
{
    using System;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    public partial class FrankMessage : Window
    {
        /// <summary>
        /// Shared by every call to ShowDialog on every thread. Monitor is re-entrant, so a nested
        /// call on the thread that already holds the lock is not blocked.
        /// </summary>
        private static readonly object MessageLock = new object();
        private static Guid _messageLockGuid = Guid.NewGuid();
        /// <summary>
        /// Registered with null metadata, so the property's default value is null.
        /// </summary>
        public static readonly DependencyProperty ButtonLayoutProperty = DependencyProperty.Register(
            "ButtonLayout", typeof (string), typeof (FrankMessage), null);

        /// <summary>
        /// Private, so windows are built only by the static methods. All four buttons start hidden,
        /// and each caller reveals the set it needs.
        /// </summary>
        private FrankMessage()
        {
            InitializeComponent();

            // Seeding the labels with empty strings keeps the Header getter from calling ToString
            // on null content before a caller sets a caption.
            Message = string.Empty;
            Header = string.Empty;

            // With WindowStyle.None there is no title bar, so pressing the left button anywhere on
            // the window drags it.
            MouseLeftButtonDown += delegate { DragMove(); };
            btnYes.Visibility = Visibility.Hidden;
            btnNo.Visibility = Visibility.Hidden;
            btnOk.Visibility = Visibility.Hidden;
            btnCancel.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// When true, the button handlers also set DialogResult, which is what makes the modal
        /// ShowDialog call return true or false.
        /// </summary>
        public bool ProvideResult { get; set; }

        /// <summary>
        /// Holds the last clicked button. If the window closes any other way, it keeps the default
        /// value, MessageBoxResult.None.
        /// </summary>
        public MessageBoxResult Result { get; set; }

        public string ButtonLayout
        {
            get
            {
                return (string) GetValue(ButtonLayoutProperty);
            }
            set
            {
                SetValue(ButtonLayoutProperty, value);
            }
        }

        public string Message
        {
            get
            {
                return lblMessage.Text;
            }
            set
            {
                lblMessage.Text = value;
            }
        }

        public string Header
        {
            get
            {
                return lblHeader.Content.ToString();
            }
            set
            {
                lblHeader.Content = value;
            }
        }

        /// <summary>
        /// input must be an object array of at least three items, ordered header, message, modal
        /// flag, as ShowSyncronous builds it. Any other shape throws on the casts, and the finally
        /// block still releases the lock.
        /// </summary>
        private static bool ShowDialog(object input)
        {
            bool? retval = null;
            bool lockWasTaken = false;
            try
            {
                //Put a lock so only one message can appear at a time.
                //We want to avoid the situations where multiple error messages fire from async processes.
                System.Threading.Monitor.Enter(MessageLock, ref lockWasTaken);
                var header = (string) ((object[]) input)[0];
                var message = (string) ((object[]) input)[1];
                var modal = (bool) ((object[]) input)[2];

                var tempFrankMessageWindow =
                    new FrankMessage {WindowStyle = WindowStyle.None, WindowStartupLocation = WindowStartupLocation.CenterOwner} ;
                // This later assignment wins, so the window opens centred on the screen.
                tempFrankMessageWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                var fm = tempFrankMessageWindow;
                fm.Message = message;
                fm.Header = header;

                // In the modal branch the lock stays held while the window is open, so a caller on
                // another thread waits until it closes. The non-modal branch releases the lock as
                // soon as Show returns.
                if (modal)
                {
                    fm.ProvideResult = true;
                    fm.btnCancel.Visibility = Visibility.Visible;
                    fm.btnOk.Visibility = Visibility.Visible;
                    retval = fm.ShowDialog();
                }
                else
                {
                    // Only OK is offered and no DialogResult is set, so the method returns false
                    // at once and the OK button just closes the window.
                    fm.ProvideResult = false;
                    fm.btnCancel.Visibility = Visibility.Hidden;
                    fm.btnOk.Visibility = Visibility.Visible;
                    fm.Show();
                }
            }
            finally
            {
                if (lockWasTaken) System.Threading.Monitor.Exit(MessageLock);
            }
            // A null result from the non-modal branch and a false one both come back as false.
            // Only OK in the modal case gives true.
            return retval.HasValue && retval.Value;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // The empty catch discards any exception from setting DialogResult, and Close still
            // runs in the finally block.
            try
            {
                Result = MessageBoxResult.OK;
                if (ProvideResult)
                {
                    DialogResult = true;
                }
            }
            catch
            {
            }
            finally
            {
                Close();
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Result = MessageBoxResult.Cancel;
                if (ProvideResult)
                {
                    DialogResult = false;
                }
            }
            catch
            {
            }
            finally
            {
                Close();
            }
        }

        private void btnYes_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Result = MessageBoxResult.Yes;
                if (ProvideResult)
                {
                    DialogResult = true;
                }
            }
            catch
            {
            }
            finally
            {
                Close();
            }
        }

        private void btnNo_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Result = MessageBoxResult.No;
                if (ProvideResult)
                {
                    DialogResult = true;
                }
            }
            catch
            {
            }
            finally
            {
                Close();
            }
        }

        public static bool ShowSyncronous(string header, string message, bool modal)
        {
            return ShowDialog(new object[]{header, message, modal});
        }

        /// <summary>
        /// This path takes no lock and leaves ProvideResult false, so the answer comes from Result
        /// rather than DialogResult. It blocks until the window closes.
        /// </summary>
        public static MessageBoxResult Show(Window owner, string messageBoxText, string caption,
            MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult,
            MessageBoxOptions options)
        {
            var tempFrankMessageWindow =
                new FrankMessage {WindowStyle = WindowStyle.None, WindowStartupLocation = WindowStartupLocation.CenterOwner} ;
            tempFrankMessageWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            var window = tempFrankMessageWindow;
            // A null owner leaves the window unowned, and it still opens centred on the screen.
            if (owner != null)
            {
                window.Owner = owner;
            }
            window.Message = messageBoxText;
            window.Header = caption;
            window.SetIcon(icon);

            switch(button)
            {
                case MessageBoxButton.OK:
                {
                    window.btnOk.Visibility = Visibility.Visible;
                    // Only the single-button layout gets initial keyboard focus.
                    window.btnOk.Focus();
                    break;
                }
                case MessageBoxButton.OKCancel:
                {
                    window.btnOk.Visibility = Visibility.Visible;
                    window.btnCancel.Visibility = Visibility.Visible;
                    break;
                }
                case MessageBoxButton.YesNo:
                {
                    window.btnYes.Visibility = Visibility.Visible;
                    window.btnNo.Visibility = Visibility.Visible;
                    break;
                }
                case MessageBoxButton.YesNoCancel:
                {
                    window.btnYes.Visibility = Visibility.Visible;
                    window.btnNo.Visibility = Visibility.Visible;
                    window.btnCancel.Visibility = Visibility.Visible;
                    break;
                }
                // Reached only for values outside the four named MessageBoxButton members; these
                // get a lone Yes button.
                default:
                {
                    window.btnYes.Visibility = Visibility.Visible;
                    break;
                }
            }

            window.ShowDialog();

            return window.Result;
        }

        /// <summary>
        /// The enum aliases share values, so Error and Stop take the Hand case and Warning takes
        /// the Exclamation case. Information, Asterisk and None fall to the default and hide the
        /// icon. FindResource throws if a key is not found.
        /// </summary>
        private void SetIcon(MessageBoxImage image)
        {
            switch (image)
            {
                // Same as Error Image
                case MessageBoxImage.Hand:
                {
                    imgIcon.Visibility = Visibility.Visible;
                    imgIcon.Fill = (Brush) FindResource("StatusAttentionIcon");
                    break;
                }
                // Same as Warning Image
                case MessageBoxImage.Exclamation:
                {
                    imgIcon.Visibility = Visibility.Visible;
                    imgIcon.Fill = (Brush) FindResource("StatusWarningIcon");
                    break;
                }
                case MessageBoxImage.Question:
                {
                    imgIcon.Visibility = Visibility.Visible;
                    imgIcon.Fill = (Brush) FindResource("StatusInfoIcon");
                    break;
                }
                default:
                {
                    imgIcon.Visibility = Visibility.Hidden;
                    break;
                }
            }
        }
    }
}
