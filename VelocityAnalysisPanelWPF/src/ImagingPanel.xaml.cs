/*
 * User control whose Refresh passes straight through to the thumbnail view declared in its XAML.
 */
using System.Windows.Controls;

namespace VelocityAnalysisPanelWPF
{
    /// <summary>
    /// Interaction logic for ImagingPanel.xaml
    /// </summary>
    public partial class ImagingPanel : UserControl
    {
        public ImagingPanel()
        {
            InitializeComponent();
        }

        public void Refresh()
        {
            ViewThumbnail.Refresh();
        }
    }
}
