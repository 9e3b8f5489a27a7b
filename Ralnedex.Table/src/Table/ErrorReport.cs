using System;
using System.Windows.Forms;

namespace Ralnedex.Table
{
	/// <summary>
	/// Tells the user that an action failed, with the exception's message.
	/// </summary>
	public class ErrorReport
	{
		public ErrorReport(Exception exception, string message)
		{
			MessageBox.Show(message + "\n\n" + exception.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
		}
	}
}
