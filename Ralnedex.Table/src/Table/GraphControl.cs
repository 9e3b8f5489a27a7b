using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

using Ralnedex.Plotting;

namespace Ralnedex.Table
{
	/// <summary>
	/// Adds nothing to BaseGraphControl beyond the designer component container, which is disposed
	/// with the control.
	/// </summary>
	public class GraphControl : Ralnedex.Plotting.BaseGraphControl
	{
		private System.ComponentModel.Container components = null;

		public GraphControl()
		{
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if ( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}
		#endregion
	}
}
