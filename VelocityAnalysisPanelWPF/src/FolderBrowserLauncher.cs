using System.Windows.Forms;

namespace VelocityAnalysisPanelWPF
{
    /// <summary>
    /// Shows the folder browser for MainWindow's Browse button.
    /// </summary>
    public static class FolderBrowserLauncher
    {
        public static DialogResult ShowFolderBrowser(FolderBrowserDialog dialog)
        {
            return dialog.ShowDialog();
        }
    }
}
