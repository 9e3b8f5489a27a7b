/*
 * Static wrappers that fill in defaults and pass the call to FrankMessage.Show. The overloads that
 * take an owner window chain down one step at a time, adding the OK button, no image, no options
 * and no default result, and the last one derives the caption from the image. The overload that
 * takes a caption uses the given caption and the application's main window as owner.
 */
using System.Windows;

using Ralnedex.UI.Style;

namespace VelocityAnalysisPanelWPF
{
    public class VelocityMessageBox
    {
        public static MessageBoxResult Show(Window owner, string msg)
        {
            // With no image, MakeCaption returns an empty caption.
            return Show(owner, msg, MessageBoxButton.OK);
        }

        public static MessageBoxResult Show(Window owner, string msg, MessageBoxButton buttons)
        {
            return Show(owner, msg, buttons, MessageBoxImage.None);
        }

        public static MessageBoxResult Show(Window owner, string msg, MessageBoxButton buttons, MessageBoxImage image)
        {
            return VelocityMessageBox.Show(owner, msg, buttons, image, MessageBoxOptions.None);
        }

        public static MessageBoxResult Show(Window owner, string msg, MessageBoxButton buttons, MessageBoxImage image, MessageBoxOptions options)
        {
            return VelocityMessageBox.Show(owner, msg, buttons, image, options, MessageBoxResult.None);
        }

        public static MessageBoxResult Show(Window owner, string msg, MessageBoxButton buttons, MessageBoxImage image, MessageBoxOptions options, MessageBoxResult defaultResult)
        {
            return FrankMessage.Show(owner, msg, VelocityMessageBox.MakeCaption(image), buttons, image, defaultResult, options);
        }

        public static MessageBoxResult Show(string msg, string caption, MessageBoxButton buttons, MessageBoxImage image, MessageBoxOptions options, MessageBoxResult defaultResult)
        {
            // The owner is the application's current main window, not a window passed in by the
            // caller.
            return FrankMessage.Show(Application.Current.MainWindow, msg, caption, buttons, image, defaultResult, options);            
        }

        /// <summary>
        /// Hand gives "Error", Exclamation gives "Warning" and Question gives "Question". Error and
        /// Stop share Hand's value and Warning shares Exclamation's, so they get the same captions.
        /// Any other image gives an empty caption.
        /// </summary>
        private static string MakeCaption(MessageBoxImage image)
        {
            string caption;
            switch (image)
            {
                case MessageBoxImage.Hand:
                    caption = "Error"; 
                    break;
                case MessageBoxImage.Exclamation:
                    caption = "Warning";
                    break;
                case MessageBoxImage.Question:
                    caption = "Question";
                    break;
                default:
                    caption = "";
                    break;
            }

            return string.Format(caption);
        }
    }
}
