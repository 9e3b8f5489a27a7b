/*
 * Edits a working copy of a RowMarking, a set of named, colored mark types, in a dialog. The
 * constructor copies the target and fills a list view in which each item shows a mark's name in
 * its color and holds the RowMark in Tag. Add, delete, rename and recolor act on the list.
 * SynchGUIToInternal pushes the list back into the copy, and UpdateDisplay refreshes the list from
 * it. Reading RowMarks syncs first, so edits made only in the list are included. Names are checked
 * against existing mark names both in inline label edits and in the add dialog.
 */
namespace Ralnedex.Table
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;

	/// <summary>
	/// Summary description for ConfigureMarksForm.
	/// </summary>
	public class ConfigureMarksForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button buttonAdd;
		private System.Windows.Forms.Button buttonDelete;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.ListView listViewMarks;
		private System.Windows.Forms.ContextMenu contextMenu1;
		private System.Windows.Forms.MenuItem menuItemColor;
		private System.Windows.Forms.MenuItem menuItemRename;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.MenuItem menuItemAdd;
		private System.Windows.Forms.MenuItem menuItemDelete;
		private System.Windows.Forms.Button buttonColor;
		private Button buttonRename;
		private UIUtils.SimpleColorChooser simpleColorChooser1;

		// The object that internally tracks the mark and color arrangement
		private RowMarking _internalRowMarking;

		/// <summary>
		/// Lets UpdateDisplay re-queue itself on the UI thread through BeginInvoke.
		/// </summary>
		protected delegate void UpdateDisplayDelegate();

		#region Constructor / Destructor

		/// <summary>
		/// Create a Configure Marks form with an initial configuration
		/// </summary>
		/// <param name="target">The target configuration for editing</param>
		public ConfigureMarksForm(RowMarking target)
		{
			InitializeComponent();

			// Copy an internal version
			_internalRowMarking = new RowMarking(target);

			// Needs the list view built by InitializeComponent and the copy made above, so this
			// call must come last.
			UpdateDisplay();
		}

		#endregion

		/// <summary>
		/// Update the display of the marks and colors
		/// </summary>
		public void UpdateDisplay()
		{
			// Called off the UI thread, the refresh is queued asynchronously and this returns at
			// once, so the list is not yet current when the caller continues.
			if (InvokeRequired)
			{
				BeginInvoke(new UpdateDisplayDelegate(UpdateDisplay));
				return;
			}
			
			// Refresh the list of Mark Types
			listViewMarks.SuspendLayout();
			// A count mismatch rebuilds the whole list. Equal counts update items in place by
			// index, so item i takes the name, color and Tag of mark i.
			if (listViewMarks.Items.Count != _internalRowMarking.NumberOfMarkTypes)
			{
				listViewMarks.Clear();
				for (int markItr = 0; markItr < _internalRowMarking.NumberOfMarkTypes; markItr++)
				{
					ListViewItem item = new ListViewItem(_internalRowMarking[markItr].Name);
					item.ForeColor = _internalRowMarking[markItr].MarkColor;
					item.Tag = _internalRowMarking[markItr];
					// A failed add is swallowed, leaving the list shorter than the mark count, so
					// the next call sees a mismatch and rebuilds again.
					try
					{
						listViewMarks.Items.Add(item);
					}
					catch
					{
					} // Do nothing if it fails
				}
			}
			else
			{
				for (int markItr = 0; markItr < _internalRowMarking.NumberOfMarkTypes; markItr++)
				{
					ListViewItem item = listViewMarks.Items[markItr];
					if (!item.Text.Equals(_internalRowMarking[markItr].Name))
					{
						item.Text = _internalRowMarking[markItr].Name;
					}
					item.ForeColor = _internalRowMarking[markItr].MarkColor;
					item.Tag = _internalRowMarking[markItr];
				}

			}
			listViewMarks.ResumeLayout(true);
		}

		/// <summary>
		/// Copies the list back into the internal copy. A different count means an add or delete
		/// happened in the list, so the marks are rebuilt from item tags in list order. Otherwise
		/// only text and ForeColor are copied back by index.
		/// </summary>
		protected void SynchGUIToInternal()
		{
		    if (listViewMarks.Items.Count != _internalRowMarking.NumberOfMarkTypes)
			{
				_internalRowMarking.RemoveAllMarks();
				foreach (ListViewItem item in listViewMarks.Items)
				{
					_internalRowMarking.AddMark(item.Tag as RowMark);
				}
				// Runs only after the rebuild path, not after in-place updates.
				_internalRowMarking.VerifyMarks();
			}
			else
			{
				for (int itr = 0; itr < listViewMarks.Items.Count; itr++)
				{
					_internalRowMarking[itr].Name = listViewMarks.Items[itr].Text;
					_internalRowMarking[itr].MarkColor = listViewMarks.Items[itr].ForeColor;
				}
			}

		}

		/// <summary>
		/// The RowMarking that is managed by the Config Screen
		/// </summary>
		public RowMarking RowMarks
		{
			// Syncs on every read, so the returned copy always reflects the list as it stands.
			get { SynchGUIToInternal(); return _internalRowMarking; }
		}

		public RowMark SelectedMark()
		{
			if (listViewMarks.SelectedItems.Count < 1) return null;
			ListViewItem item = listViewMarks.SelectedItems[0];
			// Looks the mark up by the item's text rather than its Tag, so this depends on names
			// being unique. Returns null when nothing is selected.
			RowMark selected = _internalRowMarking[item.Text];
			return selected;
		}

		#region Helper Methods

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Label editing is on and only one item can be selected. Delete, Rename and Color start
		/// disabled, and Color is also hidden.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ConfigureMarksForm));
			this.listViewMarks = new System.Windows.Forms.ListView();
			this.contextMenu1 = new System.Windows.Forms.ContextMenu();
			this.menuItemColor = new System.Windows.Forms.MenuItem();
			this.menuItemRename = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.menuItemAdd = new System.Windows.Forms.MenuItem();
			this.menuItemDelete = new System.Windows.Forms.MenuItem();
			this.buttonAdd = new System.Windows.Forms.Button();
			this.buttonDelete = new System.Windows.Forms.Button();
			this.buttonColor = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonRename = new System.Windows.Forms.Button();
			this.simpleColorChooser1 = new UIUtils.SimpleColorChooser();
			this.SuspendLayout();
			// 
			// listViewMarks
			// 
			this.listViewMarks.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left));
			this.listViewMarks.AutoArrange = false;
			this.listViewMarks.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.listViewMarks.ContextMenu = this.contextMenu1;
			this.listViewMarks.GridLines = true;
			this.listViewMarks.HideSelection = false;
			this.listViewMarks.LabelEdit = true;
			this.listViewMarks.Location = new System.Drawing.Point(24, 40);
			this.listViewMarks.MultiSelect = false;
			this.listViewMarks.Name = "listViewMarks";
			this.listViewMarks.Size = new System.Drawing.Size(168, 144);
			this.listViewMarks.TabIndex = 1;
			this.listViewMarks.View = System.Windows.Forms.View.List;
			this.listViewMarks.AfterLabelEdit += new System.Windows.Forms.LabelEditEventHandler(listViewMarks_AfterLabelEdit);
			this.listViewMarks.Leave += new System.EventHandler(listViewMarks_Leave);
			this.listViewMarks.SelectedIndexChanged += new System.EventHandler(listViewMarks_SelectedIndexChanged);
			// 
			// contextMenu1
			// 
			this.contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						 this.menuItemColor,
																						 this.menuItemRename,
																						 this.menuItem3,
																						 this.menuItemAdd,
																						 this.menuItemDelete});
			// 
			// menuItemColor
			// 
			this.menuItemColor.Index = 0;
			this.menuItemColor.Text = "Change Color";
			this.menuItemColor.Click += new System.EventHandler(this.menuItemColor_Click);
			// 
			// menuItemRename
			// 
			this.menuItemRename.Index = 1;
			this.menuItemRename.Text = "Change Name";
			this.menuItemRename.Click += new System.EventHandler(this.menuItemRename_Click);
			// 
			// menuItem3
			// 
			this.menuItem3.Index = 2;
			this.menuItem3.Text = "-";
			// 
			// menuItemAdd
			// 
			this.menuItemAdd.Index = 3;
			this.menuItemAdd.Text = "Add";
			this.menuItemAdd.Click += new System.EventHandler(this.menuItemAdd_Click);
			// 
			// menuItemDelete
			// 
			this.menuItemDelete.Index = 4;
			this.menuItemDelete.Text = "Delete";
			this.menuItemDelete.Click += new System.EventHandler(this.menuItemDelete_Click);
			// 
			// buttonAdd
			// 
			this.buttonAdd.Anchor = (System.Windows.Forms.AnchorStyles) (AnchorStyles.Top | AnchorStyles.Right);
			this.buttonAdd.Image = (Image) resources.GetObject("buttonAdd.Image");
			this.buttonAdd.ImageAlign = ContentAlignment.MiddleLeft;
			this.buttonAdd.Location = new System.Drawing.Point(208, 32);
			this.buttonAdd.Name = "buttonAdd";
			this.buttonAdd.Size = new System.Drawing.Size(88, 23);
			this.buttonAdd.TabIndex = 2;
			this.buttonAdd.Text = "Add";
			this.buttonAdd.Click += new System.EventHandler(this.buttonAdd_Click);
			// 
			// buttonDelete
			// 
			this.buttonDelete.Anchor = (System.Windows.Forms.AnchorStyles) (AnchorStyles.Top | AnchorStyles.Right);
			this.buttonDelete.Enabled = false;
			this.buttonDelete.Image = (Image) resources.GetObject("buttonDelete.Image");
			this.buttonDelete.ImageAlign = ContentAlignment.MiddleLeft;
			this.buttonDelete.Location = new System.Drawing.Point(208, 72);
			this.buttonDelete.Name = "buttonDelete";
			this.buttonDelete.Size = new System.Drawing.Size(88, 23);
			this.buttonDelete.TabIndex = 3;
			this.buttonDelete.Text = "Delete";
			this.buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);
			// 
			// buttonColor
			// 
			this.buttonColor.Anchor = (System.Windows.Forms.AnchorStyles) (AnchorStyles.Top | AnchorStyles.Right);
			this.buttonColor.Enabled = false;
			this.buttonColor.Image = (Image) resources.GetObject("buttonColor.Image");
			this.buttonColor.ImageAlign = ContentAlignment.MiddleLeft;
			this.buttonColor.Location = new System.Drawing.Point(208, 0);
			this.buttonColor.Name = "buttonColor";
			this.buttonColor.Size = new System.Drawing.Size(88, 23);
			this.buttonColor.TabIndex = 4;
			this.buttonColor.Text = "Color";
			this.buttonColor.Visible = false;
			this.buttonColor.Click += new System.EventHandler(this.button1_Click);
			// 
			// buttonOK
			// 
			this.buttonOK.Anchor = (System.Windows.Forms.AnchorStyles) (AnchorStyles.Bottom | AnchorStyles.Left);
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Image = (Image) resources.GetObject("buttonOK.Image");
			this.buttonOK.ImageAlign = ContentAlignment.MiddleLeft;
			this.buttonOK.Location = new System.Drawing.Point(40, 200);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.TabIndex = 5;
			this.buttonOK.Text = "OK";
			// 
			// buttonCancel
			// 
			this.buttonCancel.Anchor = (System.Windows.Forms.AnchorStyles) (AnchorStyles.Bottom | AnchorStyles.Left);
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Image = (Image) resources.GetObject("buttonCancel.Image");
			this.buttonCancel.ImageAlign = ContentAlignment.MiddleLeft;
			this.buttonCancel.Location = new System.Drawing.Point(160, 200);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.TabIndex = 6;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// buttonRename
			// 
			this.buttonRename.Anchor = (System.Windows.Forms.AnchorStyles) (AnchorStyles.Top | AnchorStyles.Right);
			this.buttonRename.Enabled = false;
			this.buttonRename.Image = (Image) resources.GetObject("buttonRename.Image");
			this.buttonRename.ImageAlign = ContentAlignment.MiddleLeft;
			this.buttonRename.Location = new System.Drawing.Point(208, 112);
			this.buttonRename.Name = "buttonRename";
			this.buttonRename.Size = new System.Drawing.Size(88, 23);
			this.buttonRename.TabIndex = 7;
			this.buttonRename.Text = "Rename";
			this.buttonRename.Click += new System.EventHandler(this.buttonRename_Click);
			// 
			// simpleColorChooser1
			// 
			this.simpleColorChooser1.Anchor = (System.Windows.Forms.AnchorStyles) (AnchorStyles.Top | AnchorStyles.Right);
			this.simpleColorChooser1.ChosenColor = System.Drawing.Color.Black;
			this.simpleColorChooser1.Location = new System.Drawing.Point(208, 152);
			this.simpleColorChooser1.Name = "simpleColorChooser1";
			this.simpleColorChooser1.Size = new System.Drawing.Size(104, 24);
			this.simpleColorChooser1.TabIndex = 8;
			this.simpleColorChooser1.TabStop = false;
			this.simpleColorChooser1.Load += new System.EventHandler(this.simpleColorChooser1_Load);
			this.simpleColorChooser1.ColorSelectedChanged += new System.EventHandler(this.simpleColorChooser1_ColorSelectedChanged);
			// 
			// ConfigureMarksForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(328, 246);
			this.Controls.Add(this.simpleColorChooser1);
			this.Controls.Add(this.buttonRename);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonColor);
			this.Controls.Add(this.buttonDelete);
			this.Controls.Add(this.buttonAdd);
			this.Controls.Add(this.listViewMarks);
			this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "ConfigureMarksForm";
			this.Text = "Configure Marks";
			this.ResumeLayout(false);
		}
		#endregion

		private void listViewMarks_AfterLabelEdit(object sender, LabelEditEventArgs e)
		{
			ListViewItem item = listViewMarks.SelectedItems[0];
			string oldName;
			string newName;

			// A null Label means the edit ended without a new value, so nothing happens. An empty
			// label or any name already in MarkedKeys cancels the edit and reverts the text. That
			// includes the item's own current name.
			if (e.Label != null)
				if (e.Label.Length > 0)
				{
					foreach (RowMark key in _internalRowMarking.MarkedKeys)
					{
						if (e.Label.Equals(key.Name))
						{
							e.CancelEdit = true;
							MessageBox.Show(MdiParent, "Duplicate Names Not Allowed.", "Duplicate Name Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
							return;
						}
					}

					// Renames the tagged RowMark, then passes the old and new names to
					// ChangeMarkedRowNames.
					if (item.Tag is RowMark)
					{
						RowMark target = item.Tag as RowMark;
						oldName = target.Name;
						newName = e.Label;
			
						target.Name = newName;
						_internalRowMarking.ChangeMarkedRowNames(oldName, newName);
					}
				}
				else
				{
					e.CancelEdit = true;
					MessageBox.Show(MdiParent, "Empty Name Not Allowed.", "Input Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
		}

		#endregion

		#region Events

		/// <summary>
		/// Event Handler to Add a New Mark Type / Color
		/// </summary>
		/// <param name="sender">The object initializing the sending</param>
		/// <param name="e">Parameters for the event</param>
		private void buttonAdd_Click(object sender, System.EventArgs e)
		{
			// Syncs first so list-only deletions are seen by the name checks below.
			SynchGUIToInternal();

			// Create the New Default Mark
			RowMark newMark = new RowMark("Default", Color.Black);
			if (_internalRowMarking.DoesMarkNameExist(newMark.Name ))
			{
				// Finds an unused default name. If "Default" and "Default0" both exist, the loop
				// tries "Default0" (taken), then "Default1" (free) and stops there.
				int index = 0;
				while (_internalRowMarking.DoesMarkNameExist(newMark.Name))
					newMark.Name = "Default" + (index++).ToString();
			}

			// Show the form for it
			TextInputForm input = new TextInputForm(true);
			// The dialog's text is validated against existing mark names by tif_ValidateText.
			input.ValidateText += new System.ComponentModel.CancelEventHandler(tif_ValidateText);
			input.Text = "Select Mark Name";
			input.InputValue = newMark.Name;

			// Cancelling the input leaves both the list and the copy unchanged.
			if (input.ShowDialog(this ) != DialogResult.OK)
				return;
		
			// Transfer the new row
			newMark.Name = input.InputValue;
			newMark.MarkColor = input.SelectedColor.ChosenColor;

			// Add the new row
			listViewMarks.SuspendLayout();
			ListViewItem item = new ListViewItem(newMark.Name);
			item.Tag = newMark;
			item.ForeColor = newMark.MarkColor;
			try
			{
				listViewMarks.Items.Add(item);
			}
			catch { } // Do nothing if it fails
			// Selecting the last item raises SelectedIndexChanged, which enables the per-item
			// buttons.
			listViewMarks.Items[listViewMarks.Items.Count - 1].Selected = true;
			listViewMarks.ResumeLayout(true);
			// The list now has one more item than the copy, so this rebuild adds the new mark.
			SynchGUIToInternal();
		}

		/// <summary>
		/// Event Handler if the Selection is Changed
		/// </summary>
		/// <param name="sender">The object initializing the sending</param>
		/// <param name="e">Parameters for the event</param>
		private void listViewMarks_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Buttons are only enabled here, never disabled, so they stay on after the first
			// selection.
			if (listViewMarks.SelectedItems.Count < 1)
				return;
			this.buttonDelete.Enabled = true;
			this.buttonRename.Enabled = true;
			this.buttonColor.Enabled = true;

			// Shows the selected mark's color in the chooser.
			simpleColorChooser1.ChosenColor = (listViewMarks.SelectedItems[0].Tag as RowMark).MarkColor;
		}

		/// <summary>
		/// Event Handler to Delete a Mark Type / Color from our _internalRowMarking
		/// </summary>
		/// <param name="sender">The object initializing the sending</param>
		/// <param name="e">Parameters for the event</param>
		private void buttonDelete_Click(object sender, System.EventArgs e)
		{
			// Remove the wellType / color if a selection exists
			if (listViewMarks.SelectedItems.Count > 0)
			{
				// Only the list changes here. The copy catches up on the next SynchGUIToInternal,
				// when the counts differ.
				listViewMarks.Items.Remove(listViewMarks.SelectedItems[0]);
			}
		}

		/// <summary>
		/// Event Handler to Set the Mark Type / Color for the Selected Item
		/// </summary>
		/// <param name="sender">The object initializing the sending</param>
		/// <param name="e">Parameters for the event</param>
		private void button1_Click(object sender, System.EventArgs e)
		{
			// The color dialog appears before the selection is checked, and a chosen color is
			// dropped if nothing is selected.
			ColorDialog colorEditor = new ColorDialog();

			// Display the editor to select the new 
			if (colorEditor.ShowDialog() != DialogResult.OK)
				return;

			if (listViewMarks.SelectedItems.Count < 1)
				return;

			// Syncs, sets the color on the tagged mark, and UpdateDisplay then copies it into the
			// item's ForeColor.
			SynchGUIToInternal();
			(listViewMarks.SelectedItems[0].Tag as RowMark).MarkColor = colorEditor.Color;
			UpdateDisplay();
		}

		private void menuItemColor_Click(object sender, System.EventArgs e)
		{
			// The context menu entries reuse the button handlers.
			button1_Click(sender, e);
		}

		private void menuItemAdd_Click(object sender, System.EventArgs e)
		{
			buttonAdd_Click(sender, e);
		}

		private void menuItemDelete_Click(object sender, System.EventArgs e)
		{
			buttonDelete_Click(sender, e);
		}

		private void menuItemRename_Click(object sender, System.EventArgs e)
		{
			if (listViewMarks.SelectedItems.Count < 1)
				return;
			// Starts an inline edit, which AfterLabelEdit validates when it finishes.
			listViewMarks.SelectedItems[0].BeginEdit();
		}

		private void buttonRename_Click(object sender, System.EventArgs e)
		{
			if (listViewMarks.SelectedItems.Count < 1)
				return;
			// Same inline edit path as the Change Name menu entry.
			listViewMarks.SelectedItems[0].BeginEdit();
		}

		/// <summary>
		/// The button's DialogResult closes the form. Edits were made only to the copy, so the
		/// target is untouched.
		/// </summary>
		private void buttonCancel_Click(object sender, System.EventArgs e)
		{

		}

		private void simpleColorChooser1_Load(object sender, System.EventArgs e)
		{
		}

		private void listViewMarks_Leave(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// Sets both the Tag's color and ForeColor, because SynchGUIToInternal copies ForeColor
		/// back and would otherwise overwrite the Tag's color.
		/// </summary>
		private void simpleColorChooser1_ColorSelectedChanged(object sender, System.EventArgs e)
		{
			if (listViewMarks.SelectedItems.Count < 1)
				return;
			ListViewItem item = listViewMarks.SelectedItems[0];
			(item.Tag as RowMark).MarkColor = simpleColorChooser1.ChosenColor;
			item.ForeColor = simpleColorChooser1.ChosenColor;
		}

		/// <summary>
		/// Acts only when the sender is a TextBox. It cancels validation when the text exactly
		/// matches an existing mark name (case-sensitive Equals).
		/// </summary>
		private void tif_ValidateText(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (sender is System.Windows.Forms.TextBox)
			{
				System.Windows.Forms.TextBox textBox = sender as System.Windows.Forms.TextBox;
				foreach (RowMark key in _internalRowMarking.MarkedKeys)
				{
					if (textBox.Text.Equals(key.Name))
					{
						e.Cancel = true;
						return;
					}
				}
			}
		}

		#endregion
	}
}
