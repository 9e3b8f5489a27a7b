/*
 * Builds a table row filter as a tree of LogicNode expressions, shows it in a TreeControl, and
 * saves or loads it as one-line text files. InitializeForm fills the column list, the operator and
 * action combos and the context menus from LogicNode's symbol arrays, then renders the current
 * filter with ModelToTree. UpdateControls turns the column, operator and value inputs into the
 * scratch node _node, validates them and sets whether the add button is enabled. button1_Click
 * adds or modifies a leaf in the tree, and UpdateDisplayFromNode then rebuilds _theNode from the
 * tree, so the tree is the source the model follows. A copy of the filter taken at initialization
 * is restored on Cancel.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using System.IO;
using Ralnedex.LogicEvaluation;
using UIUtils;
using System.Text.RegularExpressions;
using System.Globalization;


namespace Ralnedex.Table
{
  /// <summary>
  /// Form to input filter settings.
  /// </summary>
  public class BasicFilterForm : System.Windows.Forms.Form
  {
    public System.Windows.Forms.TextBox TextBoxValue;
    private System.Windows.Forms.Label _label4;
    private System.Windows.Forms.Label _label2;

    /// <summary>
    /// A list of the names of the SuperColumn of type DataSet (e.g. Analysis Settings)
    /// </summary>
    public System.Windows.Forms.ListBox ListDisplayedSubColumns;

    /// <summary>
    /// The current list of displayed SuperColumn (e.g. Analysis Settings)
    /// </summary>
    public System.Windows.Forms.ListBox ListDisplayedColumns;

    private System.Windows.Forms.TextBox _textBoxNode;
    private System.Windows.Forms.Button _buttonOk;
    private System.Windows.Forms.Button _buttonCancel;

    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components;
    private TableControl _theTableControl;
    private System.Windows.Forms.ErrorProvider       _errorProvider1;
    private System.Windows.Forms.Button              _buttonAddBranch;
    private System.Windows.Forms.Button              _buttonClearAll;
    private System.Windows.Forms.Button              _buttonDeleteNode;
    private System.Windows.Forms.Button              _buttonAddNode;
    private System.Windows.Forms.Label               _labelValueType;
    private System.Windows.Forms.Label               _labelNodeName;
    private System.Windows.Forms.ContextMenu         _contextMenuNode;
    private System.Windows.Forms.MenuItem            _menuItem2;
    private System.Windows.Forms.MenuItem            _menuItem3;
    private System.Windows.Forms.MenuItem            _menuItem4;
    private System.Windows.Forms.MenuItem            _menuItem6;
    private System.Windows.Forms.MenuItem            _menuItem7;
    private System.Windows.Forms.MenuItem            _menuItem8;
    private System.Windows.Forms.MenuItem            _menuItemClearAllNodes;
    private System.Windows.Forms.MenuItem            _menuItemChangeValue;
    private System.Windows.Forms.MenuItem            _menuItemRename;
    private System.Windows.Forms.MenuItem            _menuItemDefaultName;
    private UIUtils.TreeControl                      _treeControl1;
    public  System.Windows.Forms.ComboBox            ComboBoxAction;
    private System.Windows.Forms.Label               _label5;
    private System.Windows.Forms.ContextMenu         _contextMenuBranch;
    private System.Windows.Forms.MenuItem            _menuItem1;
    private System.Windows.Forms.GroupBox            _groupBox1;
    private System.Windows.Forms.GroupBox            _groupBox2;
    private System.Windows.Forms.Label               _label1;
    private System.Windows.Forms.ContextMenu         _contextMenuColumns;
    private System.Windows.Forms.MenuItem            _menuItemShowAdvanced;
    public  System.Windows.Forms.ComboBox            ComboBoxOperationNumber;
    public  System.Windows.Forms.ComboBox            ComboBoxOperationString;
    private System.Windows.Forms.GroupBox            _groupBox3;
    private System.Windows.Forms.ComboBox            _comboBoxFilterNames;
    private System.Windows.Forms.Button              _buttonLoad;
    private System.Windows.Forms.Button              _buttonSave;
    private System.Windows.Forms.Button              _buttonDeleteFilter;
    private System.Windows.Forms.CheckBox            _checkBoxNot;
    private System.Windows.Forms.CheckBox            _checkBoxInvertExpression;
    private System.Windows.Forms.Label               _label7;
    private System.Windows.Forms.Label               _label6;
    private System.Windows.Forms.Label               _label3;
    public const string ALLSuperColumns   = "<all columns>";
    public const string ANYSuperColumns   = "<any column>";

    /// <summary>
    /// Set on the first InitializeForm call so that later calls, such as through the
    /// TheTableControl setter, do not add the action and operator menu items a second time.
    /// </summary>
    private bool hasBeenLoaded = false;

    /// <summary>
    /// Given string indexes into the _displayed hashtable. A true value indicates that the
    /// associated SuperColumn of type DataSet has sub - columns available.
    /// </summary>
    public Hashtable Displayed = new Hashtable();

    /// <summary>
    /// Action (1) and Operator (2) are used as indexes into _contextMenuNode.MenuItems and match
    /// the designer order of the "Action" and "Operation" items.
    /// </summary>
    enum MenuIndex
    {
      Action = 1,
      Operator,
      RenameNode,
      DefaultName
    }

    /// <summary>
    /// The filter being edited, exposed through Filter. After tree edits it is cleared and rebuilt
    /// from the tree by UpdateDisplayFromNode.
    /// </summary>
    private LogicNode _theNode = new LogicNode();
    private LogicNode _parentNode = new LogicNode();
    /// <summary>
    /// Snapshot taken at the end of InitializeForm; buttonCancel_Click copies it back into
    /// _theNode.
    /// </summary>
    private LogicNode _saveNode;
    private Color    _okColor    = Color.Blue;
    private Color    _errorColor = Color.OrangeRed;
    /// <summary>
    /// Last node reported by the tree's selection events. When it is null, button1_Click appends a
    /// new leaf to the active branch.
    /// </summary>
    private TreeControl.Node _nodeSelected;

    /// <summary>
    /// Scratch leaf that UpdateControls rewrites from the current inputs on every change.
    /// checkBoxNot_CheckedChanged also reads its Key.
    /// </summary>
    private readonly LogicNode _node = new LogicNode();
    /// <summary>
    /// Accepts an optional sign, digits, an optional point, an optional exponent letter with
    /// optional sign, and digits. For example "-2.5" and "1E5" match, while "abc" does not.
    /// </summary>
    private readonly static Regex FloatRegex = new Regex(@"^[\+\-]?\d*\.?[Ee]?[\+\-]?\d*$",RegexOptions.Compiled);
    /// <summary>
    /// Accepts an optional sign followed by at least one digit: "-42" matches, "4.0" does not.
    /// </summary>
    private readonly static Regex IntRegex = new Regex(@"^[\+\-]?\d+$", RegexOptions.Compiled);

    /// <summary>
    /// Compared with string.Equals, which is case-sensitive, so UpdateFilterNames lists only files
    /// whose extension is exactly this text.
    /// </summary>
    private const string FilterExtension = @".flt";
    /// <summary>
    /// Always the first entry of the filter-name combo and means no saved filter is chosen. Load
    /// and Delete are disabled while it is selected.
    /// </summary>
    private const string NewFilter = @"<New>";

    public BasicFilterForm(TableControl tableControl)
    {
      // The table must be stored before InitializeForm runs, and InitializeComponent must create
      // the controls first, because InitializeForm reads and fills both.
      _theTableControl = tableControl;
      InitializeComponent();
      this.AutoScale = false;
      InitializeForm();
    }

    private void InitializeForm()
    {
      // With no table, the form keeps its designer defaults and no filter tree is built.
      if (_theTableControl.ITable == null)
        return;

      ListDisplayedColumns.Items.Clear();
      for (int i = 0; i < _theTableControl.ITable.NumCols; i++)
      {
        IColumn col = _theTableControl.ITable.GetColumn(i);
        // Keyed by the column's ToString text, because UpdateControls looks it up by the list box
        // Text.
        Displayed[col.ToString()] = col.HasSubColumns;
        ListDisplayedColumns.Items.Add(col);
      }


      ListDisplayedSubColumns.Items.Clear();

      if (ListDisplayedColumns.Items.Count > 0)
      {
        // Selecting the first column raises listDisplayedColumns_SelectedIndexChanged, which fills
        // the sub-column list and runs UpdateControls.
        ListDisplayedColumns.SelectedIndex = 0;
      }

      ComboBoxOperationString.Items.Clear();
      ComboBoxOperationString.Items.AddRange(LogicNode.ComparisonSymbolsText);
      // Setting SelectedIndex on the number combo raises comboBoxOperation_SelectedIndexChanged,
      // which revalidates through UpdateControls.
      ComboBoxOperationString.SelectedIndex = 0;
      ComboBoxOperationNumber.Items.Clear();
      ComboBoxOperationNumber.Items.AddRange(LogicNode.ComparisonSymbolsNumber);
      ComboBoxOperationNumber.SelectedIndex = 0;

      ComboBoxAction.Items.Clear();
      ComboBoxAction.Items.AddRange(LogicNode.ActionSymbols);
      ComboBoxAction.SelectedIndex = 0;

      if (!hasBeenLoaded)
      {
        hasBeenLoaded = true;
        foreach (string s in LogicNode.ActionSymbols)
        {
          var menuItem = new MenuItem(s);
          menuItem.Click += actionItem_Click;
          _contextMenuNode.MenuItems[(int) MenuIndex.Action].MenuItems.Add(menuItem);
        }
        foreach (string action in LogicNode.ActionSymbols)
        {
          var menuItem = new MenuItem(action);
          menuItem.Click += actionItem_Click;
          _treeControl1.ContextMenuBranch.MenuItems.Add(menuItem);
        }

        // The operator submenu uses the full ComparisonSymbols list, not the separate text and
        // number lists that the combos use.
        foreach (string oper in LogicNode.ComparisonSymbols)
        {
          var menuItem = new MenuItem(oper);
          menuItem.Click += comparisonItem_Click;
          _contextMenuNode.MenuItems[(int) MenuIndex.Operator].MenuItems.Add(menuItem);
        }
      }

      // Branch selections are also routed to treeControl1_NodeSelected, so _nodeSelected tracks
      // branches as well as leaves.
      _treeControl1.BranchSelected += treeControl1_NodeSelected;
      _treeControl1.NodeSelected += treeControl1_NodeSelected;
      _treeControl1.NodeDeleted += treeControl1_NodeDeleted;

      // The tree is rendered before UpdateControls, so the filter text box and the enabled state
      // reflect the current filter.
      ModelToTree();
      UpdateControls();
      UpdateFilterNames();

      // Passing null clears _nodeSelected and resets the add button, so the first add goes to the
      // active branch.
      this.treeControl1_NodeSelected(null);
      _saveNode = new LogicNode(_theNode);

      Invalidate(true);
    }

    public void UpdateFilterNames()
    {
      // The list is rebuilt from scratch with NewFilter at index 0, which buttonDeleteFilter_Click
      // relies on when it resets the selection.
      _comboBoxFilterNames.Items.Clear();
      _comboBoxFilterNames.Items.Add(NewFilter);
      var directoryInfo = new System.IO.DirectoryInfo(BaseFilterDirectory());
      foreach (var file in directoryInfo.GetFiles())
      {
        if (file.Extension.Equals(FilterExtension))
          _comboBoxFilterNames.Items.Add(Path.GetFileNameWithoutExtension(file.Name));
      }
    }

    /// <summary>
    /// Gets the application data dir which is used for filter library
    /// </summary>
    /// <returns>The application data dir</returns>
    public string BaseFilterDirectory()
    {
      // Application.UserAppDataPath ends in a product-version folder. Its parent is used, so saved
      // filters are shared by every version.
      return Directory.GetParent(Application.UserAppDataPath).FullName;
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BasicFilterForm));
      this.TextBoxValue = new System.Windows.Forms.TextBox();
      this._label4 = new System.Windows.Forms.Label();
      this._label2 = new System.Windows.Forms.Label();
      this.ComboBoxOperationNumber = new System.Windows.Forms.ComboBox();
      this.ListDisplayedSubColumns = new System.Windows.Forms.ListBox();
      this.ListDisplayedColumns = new System.Windows.Forms.ListBox();
      this._contextMenuColumns = new System.Windows.Forms.ContextMenu();
      this._menuItemShowAdvanced = new System.Windows.Forms.MenuItem();
      this._contextMenuNode = new System.Windows.Forms.ContextMenu();
      this._menuItemChangeValue = new System.Windows.Forms.MenuItem();
      this._menuItem2 = new System.Windows.Forms.MenuItem();
      this._menuItem3 = new System.Windows.Forms.MenuItem();
      this._menuItem4 = new System.Windows.Forms.MenuItem();
      this._menuItemRename = new System.Windows.Forms.MenuItem();
      this._menuItemDefaultName = new System.Windows.Forms.MenuItem();
      this._menuItem6 = new System.Windows.Forms.MenuItem();
      this._menuItem7 = new System.Windows.Forms.MenuItem();
      this._menuItem8 = new System.Windows.Forms.MenuItem();
      this._menuItemClearAllNodes = new System.Windows.Forms.MenuItem();
      this._buttonAddNode = new System.Windows.Forms.Button();
      this._textBoxNode = new System.Windows.Forms.TextBox();
      this._buttonOk = new System.Windows.Forms.Button();
      this._buttonCancel = new System.Windows.Forms.Button();
      this._errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
      this._treeControl1 = new UIUtils.TreeControl();
      this._buttonAddBranch = new System.Windows.Forms.Button();
      this._buttonClearAll = new System.Windows.Forms.Button();
      this._buttonDeleteNode = new System.Windows.Forms.Button();
      this._labelValueType = new System.Windows.Forms.Label();
      this._labelNodeName = new System.Windows.Forms.Label();
      this.ComboBoxAction = new System.Windows.Forms.ComboBox();
      this._label5 = new System.Windows.Forms.Label();
      this._contextMenuBranch = new System.Windows.Forms.ContextMenu();
      this._menuItem1 = new System.Windows.Forms.MenuItem();
      this._groupBox1 = new System.Windows.Forms.GroupBox();
      this._label1 = new System.Windows.Forms.Label();
      this._groupBox2 = new System.Windows.Forms.GroupBox();
      this._checkBoxNot = new System.Windows.Forms.CheckBox();
      this.ComboBoxOperationString = new System.Windows.Forms.ComboBox();
      this._groupBox3 = new System.Windows.Forms.GroupBox();
      this._buttonDeleteFilter = new System.Windows.Forms.Button();
      this._buttonSave = new System.Windows.Forms.Button();
      this._buttonLoad = new System.Windows.Forms.Button();
      this._comboBoxFilterNames = new System.Windows.Forms.ComboBox();
      this._checkBoxInvertExpression = new System.Windows.Forms.CheckBox();
      this._label3 = new System.Windows.Forms.Label();
      this._label6 = new System.Windows.Forms.Label();
      this._label7 = new System.Windows.Forms.Label();
      ((System.ComponentModel.ISupportInitialize)(this._errorProvider1)).BeginInit();
      this._groupBox1.SuspendLayout();
      this._groupBox2.SuspendLayout();
      this._groupBox3.SuspendLayout();
      this.SuspendLayout();
      // 
      // TextBoxValue
      // 
      this.TextBoxValue.Location = new System.Drawing.Point(128, 48);
      this.TextBoxValue.Name = "TextBoxValue";
      this.TextBoxValue.Size = new System.Drawing.Size(80, 20);
      this.TextBoxValue.TabIndex = 49;
      this.TextBoxValue.TextChanged += new System.EventHandler(this.textBoxValue_TextChanged);
      // 
      // _label4
      // 
      this._label4.Location = new System.Drawing.Point(128, 24);
      this._label4.Name = "_label4";
      this._label4.Size = new System.Drawing.Size(80, 16);
      this._label4.TabIndex = 48;
      this._label4.Text = "Value";
      this._label4.Click += new System.EventHandler(this.label4_Click);
      // 
      // _label2
      // 
      this._label2.Location = new System.Drawing.Point(16, 24);
      this._label2.Name = "_label2";
      this._label2.Size = new System.Drawing.Size(80, 16);
      this._label2.TabIndex = 47;
      this._label2.Text = "Operation";
      // 
      // ComboBoxOperationNumber
      // 
      this.ComboBoxOperationNumber.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.ComboBoxOperationNumber.Location = new System.Drawing.Point(16, 48);
      this.ComboBoxOperationNumber.Name = "ComboBoxOperationNumber";
      this.ComboBoxOperationNumber.Size = new System.Drawing.Size(80, 21);
      this.ComboBoxOperationNumber.TabIndex = 46;
      this.ComboBoxOperationNumber.SelectedIndexChanged += new System.EventHandler(this.comboBoxOperation_SelectedIndexChanged);
      // 
      // ListDisplayedSubColumns
      // 
      this.ListDisplayedSubColumns.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.ListDisplayedSubColumns.HorizontalScrollbar = true;
      this.ListDisplayedSubColumns.Location = new System.Drawing.Point(8, 283);
      this.ListDisplayedSubColumns.Name = "ListDisplayedSubColumns";
      this.ListDisplayedSubColumns.Size = new System.Drawing.Size(200, 134);
      this.ListDisplayedSubColumns.TabIndex = 43;
      this.ListDisplayedSubColumns.SelectedIndexChanged += new System.EventHandler(this.listDisplayedSubColumns_SelectedIndexChanged);
      // 
      // ListDisplayedColumns
      // 
      this.ListDisplayedColumns.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
      this.ListDisplayedColumns.ContextMenu = this._contextMenuColumns;
      this.ListDisplayedColumns.HorizontalScrollbar = true;
      this.ListDisplayedColumns.Location = new System.Drawing.Point(8, 32);
      this.ListDisplayedColumns.Name = "ListDisplayedColumns";
      this.ListDisplayedColumns.Size = new System.Drawing.Size(200, 199);
      this.ListDisplayedColumns.TabIndex = 42;
      this.ListDisplayedColumns.SelectedIndexChanged += new System.EventHandler(this.listDisplayedColumns_SelectedIndexChanged);
      // 
      // _contextMenuColumns
      // 
      this._contextMenuColumns.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this._menuItemShowAdvanced});
      // 
      // _menuItemShowAdvanced
      // 
      this._menuItemShowAdvanced.Index = 0;
      this._menuItemShowAdvanced.Text = "Show Advanced";
      this._menuItemShowAdvanced.Click += new System.EventHandler(this.menuItemShowAdvanced_Click);
      // 
      // _contextMenuNode
      // 
      this._contextMenuNode.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this._menuItemChangeValue,
            this._menuItem2,
            this._menuItem3,
            this._menuItem4,
            this._menuItemRename,
            this._menuItemDefaultName,
            this._menuItem6,
            this._menuItem7,
            this._menuItem8,
            this._menuItemClearAllNodes});
      // 
      // _menuItemChangeValue
      // 
      this._menuItemChangeValue.Index = 0;
      this._menuItemChangeValue.Text = "Value";
      this._menuItemChangeValue.Click += new System.EventHandler(this.menuItemChangeValue_Click);
      // 
      // _menuItem2
      // 
      this._menuItem2.Index = 1;
      this._menuItem2.Text = "Action";
      // 
      // _menuItem3
      // 
      this._menuItem3.Index = 2;
      this._menuItem3.Text = "Operation";
      // 
      // _menuItem4
      // 
      this._menuItem4.Index = 3;
      this._menuItem4.Text = "-";
      // 
      // _menuItemRename
      // 
      this._menuItemRename.Index = 4;
      this._menuItemRename.Text = "Rename";
      this._menuItemRename.Click += new System.EventHandler(this.menuItemRename_Click);
      // 
      // _menuItemDefaultName
      // 
      this._menuItemDefaultName.Index = 5;
      this._menuItemDefaultName.Text = "Default Name";
      this._menuItemDefaultName.Click += new System.EventHandler(this.menuItemDefaultName_Click);
      // 
      // _menuItem6
      // 
      this._menuItem6.Index = 6;
      this._menuItem6.Text = "-";
      // 
      // _menuItem7
      // 
      this._menuItem7.Index = 7;
      this._menuItem7.Text = "Delete Node";
      this._menuItem7.Click += new System.EventHandler(this.menuItem7_Click);
      // 
      // _menuItem8
      // 
      this._menuItem8.Index = 8;
      this._menuItem8.Text = "Delete subnodes";
      // 
      // _menuItemClearAllNodes
      // 
      this._menuItemClearAllNodes.Index = 9;
      this._menuItemClearAllNodes.Text = "Clear All Nodes";
      this._menuItemClearAllNodes.Click += new System.EventHandler(this.menuItemClearAllNodes_Click);
      // 
      // _buttonAddNode
      // 
      this._buttonAddNode.BackColor = System.Drawing.SystemColors.Control;
      this._buttonAddNode.Location = new System.Drawing.Point(152, 112);
      this._buttonAddNode.Name = "_buttonAddNode";
      this._buttonAddNode.Size = new System.Drawing.Size(75, 23);
      this._buttonAddNode.TabIndex = 52;
      this._buttonAddNode.Text = "===>";
      this._buttonAddNode.UseVisualStyleBackColor = false;
      this._buttonAddNode.Click += new System.EventHandler(this.button1_Click);
      // 
      // _textBoxNode
      // 
      this._textBoxNode.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this._textBoxNode.Location = new System.Drawing.Point(8, 427);
      this._textBoxNode.Name = "_textBoxNode";
      this._textBoxNode.ReadOnly = true;
      this._textBoxNode.Size = new System.Drawing.Size(912, 20);
      this._textBoxNode.TabIndex = 53;
      // 
      // _buttonOk
      // 
      this._buttonOk.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Left)));
      this._buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
      this._buttonOk.Image = ((System.Drawing.Image)(resources.GetObject("buttonOK.Image")));
      this._buttonOk.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
      this._buttonOk.Location = new System.Drawing.Point(448, 459);
      this._buttonOk.Name = "_buttonOk";
      this._buttonOk.Size = new System.Drawing.Size(104, 23);
      this._buttonOk.TabIndex = 55;
      this._buttonOk.Text = "OK";
      // 
      // _buttonCancel
      // 
      this._buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Left)));
      this._buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this._buttonCancel.Image = ((System.Drawing.Image)(resources.GetObject("buttonCancel.Image")));
      this._buttonCancel.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
      this._buttonCancel.Location = new System.Drawing.Point(648, 459);
      this._buttonCancel.Name = "_buttonCancel";
      this._buttonCancel.Size = new System.Drawing.Size(104, 23);
      this._buttonCancel.TabIndex = 54;
      this._buttonCancel.Text = "Cancel";
      this._buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
      // 
      // _errorProvider1
      // 
      this._errorProvider1.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
      this._errorProvider1.ContainerControl = this;
      // 
      // _treeControl1
      // 
      this._treeControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this._treeControl1.BackColor = System.Drawing.Color.White;
      this._treeControl1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
      this._errorProvider1.SetIconAlignment(this._treeControl1, System.Windows.Forms.ErrorIconAlignment.MiddleLeft);
      this._treeControl1.Location = new System.Drawing.Point(456, 32);
      this._treeControl1.Name = "_treeControl1";
      this._treeControl1.Size = new System.Drawing.Size(464, 387);
      this._treeControl1.TabIndex = 61;
      this._treeControl1.ZoomFactor = 1F;
      this._treeControl1.NodeSelected += new UIUtils.TreeControl.NodeSelectedHandler(this.treeControl1_NodeSelected);
      this._treeControl1.BranchSelected += new UIUtils.TreeControl.NodeSelectedHandler(this.treeControl1_BranchSelected);
      // 
      // _buttonAddBranch
      // 
      this._buttonAddBranch.Location = new System.Drawing.Point(128, 48);
      this._buttonAddBranch.Name = "_buttonAddBranch";
      this._buttonAddBranch.Size = new System.Drawing.Size(75, 23);
      this._buttonAddBranch.TabIndex = 56;
      this._buttonAddBranch.Text = "Add Clause";
      this._buttonAddBranch.Click += new System.EventHandler(this.buttonAddBranch_Click);
      // 
      // _buttonClearAll
      // 
      this._buttonClearAll.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Left)));
      this._buttonClearAll.Image = ((System.Drawing.Image)(resources.GetObject("buttonClearAll.Image")));
      this._buttonClearAll.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
      this._buttonClearAll.Location = new System.Drawing.Point(200, 459);
      this._buttonClearAll.Name = "_buttonClearAll";
      this._buttonClearAll.Size = new System.Drawing.Size(88, 23);
      this._buttonClearAll.TabIndex = 57;
      this._buttonClearAll.Text = "Clear All";
      this._buttonClearAll.Click += new System.EventHandler(this.buttonClearAll_Click);
      // 
      // _buttonDeleteNode
      // 
      this._buttonDeleteNode.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Left)));
      this._buttonDeleteNode.Image = ((System.Drawing.Image)(resources.GetObject("buttonDeleteNode.Image")));
      this._buttonDeleteNode.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
      this._buttonDeleteNode.Location = new System.Drawing.Point(296, 459);
      this._buttonDeleteNode.Name = "_buttonDeleteNode";
      this._buttonDeleteNode.Size = new System.Drawing.Size(88, 23);
      this._buttonDeleteNode.TabIndex = 58;
      this._buttonDeleteNode.Text = "Delete";
      this._buttonDeleteNode.Visible = false;
      this._buttonDeleteNode.Click += new System.EventHandler(this.buttonDeleteNode_Click);
      // 
      // _labelValueType
      // 
      this._labelValueType.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Left)));
      this._labelValueType.Location = new System.Drawing.Point(16, 459);
      this._labelValueType.Name = "_labelValueType";
      this._labelValueType.Size = new System.Drawing.Size(100, 23);
      this._labelValueType.TabIndex = 59;
      this._labelValueType.Text = "Value Type";
      this._labelValueType.Visible = false;
      // 
      // _labelNodeName
      // 
      this._labelNodeName.Location = new System.Drawing.Point(16, 80);
      this._labelNodeName.Name = "_labelNodeName";
      this._labelNodeName.Size = new System.Drawing.Size(208, 23);
      this._labelNodeName.TabIndex = 60;
      this._labelNodeName.Text = "Expression";
      // 
      // ComboBoxAction
      // 
      this.ComboBoxAction.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.ComboBoxAction.Location = new System.Drawing.Point(16, 48);
      this.ComboBoxAction.Name = "ComboBoxAction";
      this.ComboBoxAction.Size = new System.Drawing.Size(80, 21);
      this.ComboBoxAction.TabIndex = 63;
      // 
      // _label5
      // 
      this._label5.Location = new System.Drawing.Point(16, 24);
      this._label5.Name = "_label5";
      this._label5.Size = new System.Drawing.Size(80, 16);
      this._label5.TabIndex = 62;
      this._label5.Text = "Action";
      // 
      // _contextMenuBranch
      // 
      this._contextMenuBranch.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this._menuItem1});
      // 
      // _menuItem1
      // 
      this._menuItem1.Index = 0;
      this._menuItem1.Text = "Action";
      // 
      // _groupBox1
      // 
      this._groupBox1.BackColor = System.Drawing.SystemColors.Control;
      this._groupBox1.Controls.Add(this._label1);
      this._groupBox1.Controls.Add(this._label5);
      this._groupBox1.Controls.Add(this._buttonAddBranch);
      this._groupBox1.Controls.Add(this.ComboBoxAction);
      this._groupBox1.Location = new System.Drawing.Point(216, 192);
      this._groupBox1.Name = "_groupBox1";
      this._groupBox1.Size = new System.Drawing.Size(232, 80);
      this._groupBox1.TabIndex = 64;
      this._groupBox1.TabStop = false;
      this._groupBox1.Text = "Sub - Statement";
      // 
      // _label1
      // 
      this._label1.Location = new System.Drawing.Point(104, 24);
      this._label1.Name = "_label1";
      this._label1.Size = new System.Drawing.Size(120, 16);
      this._label1.TabIndex = 64;
      this._label1.Text = "Adds to Active Clause";
      // 
      // _groupBox2
      // 
      this._groupBox2.BackColor = System.Drawing.SystemColors.Control;
      this._groupBox2.Controls.Add(this._checkBoxNot);
      this._groupBox2.Controls.Add(this._label4);
      this._groupBox2.Controls.Add(this._label2);
      this._groupBox2.Controls.Add(this._labelNodeName);
      this._groupBox2.Controls.Add(this.ComboBoxOperationNumber);
      this._groupBox2.Controls.Add(this.TextBoxValue);
      this._groupBox2.Controls.Add(this._buttonAddNode);
      this._groupBox2.Controls.Add(this.ComboBoxOperationString);
      this._groupBox2.Location = new System.Drawing.Point(216, 8);
      this._groupBox2.Name = "_groupBox2";
      this._groupBox2.Size = new System.Drawing.Size(232, 144);
      this._groupBox2.TabIndex = 65;
      this._groupBox2.TabStop = false;
      this._groupBox2.Text = "Expression";
      // 
      // _checkBoxNot
      // 
      this._checkBoxNot.Location = new System.Drawing.Point(16, 112);
      this._checkBoxNot.Name = "_checkBoxNot";
      this._checkBoxNot.Size = new System.Drawing.Size(104, 24);
      this._checkBoxNot.TabIndex = 67;
      this._checkBoxNot.Text = "Not";
      this._checkBoxNot.CheckedChanged += new System.EventHandler(this.checkBoxNot_CheckedChanged);
      // 
      // ComboBoxOperationString
      // 
      this.ComboBoxOperationString.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.ComboBoxOperationString.Location = new System.Drawing.Point(16, 48);
      this.ComboBoxOperationString.Name = "ComboBoxOperationString";
      this.ComboBoxOperationString.Size = new System.Drawing.Size(80, 21);
      this.ComboBoxOperationString.TabIndex = 66;
      // 
      // _groupBox3
      // 
      this._groupBox3.Controls.Add(this._buttonDeleteFilter);
      this._groupBox3.Controls.Add(this._buttonSave);
      this._groupBox3.Controls.Add(this._buttonLoad);
      this._groupBox3.Controls.Add(this._comboBoxFilterNames);
      this._groupBox3.Location = new System.Drawing.Point(216, 280);
      this._groupBox3.Name = "_groupBox3";
      this._groupBox3.Size = new System.Drawing.Size(232, 136);
      this._groupBox3.TabIndex = 66;
      this._groupBox3.TabStop = false;
      this._groupBox3.Text = "Filter Loading and Saving";
      // 
      // _buttonDeleteFilter
      // 
      this._buttonDeleteFilter.Enabled = false;
      this._buttonDeleteFilter.Image = ((System.Drawing.Image)(resources.GetObject("buttonDeleteFilter.Image")));
      this._buttonDeleteFilter.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
      this._buttonDeleteFilter.Location = new System.Drawing.Point(120, 24);
      this._buttonDeleteFilter.Name = "_buttonDeleteFilter";
      this._buttonDeleteFilter.Size = new System.Drawing.Size(75, 23);
      this._buttonDeleteFilter.TabIndex = 59;
      this._buttonDeleteFilter.Text = "Delete";
      this._buttonDeleteFilter.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
      this._buttonDeleteFilter.Click += new System.EventHandler(this.buttonDeleteFilter_Click);
      // 
      // _buttonSave
      // 
      this._buttonSave.Image = ((System.Drawing.Image)(resources.GetObject("buttonSave.Image")));
      this._buttonSave.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
      this._buttonSave.Location = new System.Drawing.Point(24, 64);
      this._buttonSave.Name = "_buttonSave";
      this._buttonSave.Size = new System.Drawing.Size(75, 23);
      this._buttonSave.TabIndex = 2;
      this._buttonSave.Text = "Save";
      this._buttonSave.Click += new System.EventHandler(this.buttonSave_Click);
      // 
      // _buttonLoad
      // 
      this._buttonLoad.Enabled = false;
      this._buttonLoad.Image = ((System.Drawing.Image)(resources.GetObject("buttonLoad.Image")));
      this._buttonLoad.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
      this._buttonLoad.Location = new System.Drawing.Point(24, 24);
      this._buttonLoad.Name = "_buttonLoad";
      this._buttonLoad.Size = new System.Drawing.Size(75, 23);
      this._buttonLoad.TabIndex = 1;
      this._buttonLoad.Text = "Load";
      this._buttonLoad.Click += new System.EventHandler(this.buttonLoad_Click);
      // 
      // _comboBoxFilterNames
      // 
      this._comboBoxFilterNames.Items.AddRange(new object[] {
            "<New>"});
      this._comboBoxFilterNames.Location = new System.Drawing.Point(24, 96);
      this._comboBoxFilterNames.Name = "_comboBoxFilterNames";
      this._comboBoxFilterNames.Size = new System.Drawing.Size(184, 21);
      this._comboBoxFilterNames.TabIndex = 0;
      this._comboBoxFilterNames.Text = "<New>";
      this._comboBoxFilterNames.SelectedIndexChanged += new System.EventHandler(this.comboBoxFilterNames_SelectedIndexChanged);
      // 
      // _checkBoxInvertExpression
      // 
      this._checkBoxInvertExpression.Location = new System.Drawing.Point(232, 160);
      this._checkBoxInvertExpression.Name = "_checkBoxInvertExpression";
      this._checkBoxInvertExpression.Size = new System.Drawing.Size(160, 24);
      this._checkBoxInvertExpression.TabIndex = 67;
      this._checkBoxInvertExpression.Text = "Invert Whole Expression";
      this._checkBoxInvertExpression.CheckedChanged += new System.EventHandler(this.checkBoxInvertExpression_CheckedChanged);
      // 
      // _label3
      // 
      this._label3.AutoSize = true;
      this._label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this._label3.Location = new System.Drawing.Point(5, 12);
      this._label3.Name = "_label3";
      this._label3.Size = new System.Drawing.Size(69, 17);
      this._label3.TabIndex = 68;
      this._label3.Text = "Columns";
      // 
      // _label6
      // 
      this._label6.AutoSize = true;
      this._label6.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this._label6.Location = new System.Drawing.Point(4, 261);
      this._label6.Name = "_label6";
      this._label6.Size = new System.Drawing.Size(102, 17);
      this._label6.TabIndex = 69;
      this._label6.Text = "Sub Columns";
      // 
      // _label7
      // 
      this._label7.AutoSize = true;
      this._label7.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this._label7.Location = new System.Drawing.Point(454, 9);
      this._label7.Name = "_label7";
      this._label7.Size = new System.Drawing.Size(122, 17);
      this._label7.TabIndex = 70;
      this._label7.Text = "Filter Tree View";
      // 
      // BasicFilterForm
      // 
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.ClientSize = new System.Drawing.Size(928, 493);
      this.Controls.Add(this._label7);
      this.Controls.Add(this._label6);
      this.Controls.Add(this._label3);
      this.Controls.Add(this._checkBoxInvertExpression);
      this.Controls.Add(this._groupBox3);
      this.Controls.Add(this._groupBox2);
      this.Controls.Add(this._groupBox1);
      this.Controls.Add(this._treeControl1);
      this.Controls.Add(this._textBoxNode);
      this.Controls.Add(this._labelValueType);
      this.Controls.Add(this._buttonDeleteNode);
      this.Controls.Add(this._buttonClearAll);
      this.Controls.Add(this._buttonOk);
      this.Controls.Add(this._buttonCancel);
      this.Controls.Add(this.ListDisplayedSubColumns);
      this.Controls.Add(this.ListDisplayedColumns);
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.Name = "BasicFilterForm";
      this.Text = "Filter Table Columns";
      this.Activated += new System.EventHandler(this.BasicFilterForm_Activated);
      ((System.ComponentModel.ISupportInitialize)(this._errorProvider1)).EndInit();
      this._groupBox1.ResumeLayout(false);
      this._groupBox2.ResumeLayout(false);
      this._groupBox2.PerformLayout();
      this._groupBox3.ResumeLayout(false);
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    #endregion

    private void label4_Click(object sender, System.EventArgs e)
    {
    }

    /// <summary>
    /// Every keystroke in the value box revalidates the expression and refreshes its label.
    /// </summary>
    private void textBoxValue_TextChanged(object sender, System.EventArgs e)
    {
      UpdateControls();
    }

    
    /// <summary>
    /// Access the node that was built
    /// </summary>
    public LogicNode Filter
    {
      // The setter only swaps the reference. The tree shows the new filter once ModelToTree runs
      // again, for example through InitializeForm.
      get { return _theNode; }
      set { _theNode = value; }
    }

    public TableControl TheTableControl
    {
      set
      {
        _theTableControl = value;
        // Reading Handle forces the window handle to be created before InitializeForm updates the
        // controls.
        IntPtr ptr = this.Handle; //get the handle for the dialog so that it is valid for invoking
        InitializeForm();
      }
    }

    /// <summary>
    /// Updates the controls after a change. Mostly disabling the AddClause Button.
    /// Checks that the expression is valid before enabling the AddClause button.
    /// </summary>
    public void UpdateControls()
    {
      // If this value differs, setting Checked raises checkBoxInvertExpression_CheckedChanged,
      // which calls back into UpdateControls.
      _checkBoxInvertExpression.Checked = _theNode.InvertResult;
      ListDisplayedColumns.Enabled    = true;
      ListDisplayedSubColumns.Enabled = true;

      _node.InvertResult = _checkBoxNot.Checked;

      _buttonAddNode.Enabled = true;
      // Columns that do not resolve to a typed column or sub-column are validated as strings.
      TableColumnType valType = TableColumnType.STRING;

      // The index pseudo-column, added by "Show Advanced", is always treated as an integer and has
      // no sub-columns.
      if (ListDisplayedColumns.Text.Equals(LogicNode.IndexKey))
      {
        valType = TableColumnType.INT;
        ListDisplayedSubColumns.Enabled = false;
        _node.Key = LogicNode.IndexKey;
      }
      else if (ListDisplayedColumns.SelectedItem is string)// SubColumn Selected. Get the Column from the table if possible.
      {
        ListDisplayedSubColumns.Enabled = true;
        IColumn col = _theTableControl.ITable.GetColumn(ListDisplayedColumns.SelectedIndex);
        IColumn sub = col.SubColumns[ListDisplayedSubColumns.SelectedIndex];
        valType = sub.Type;
        _node.Key = ListDisplayedColumns.SelectedItem + "." + sub;
      }
      else // A Column is selected
      {
        // The list position equals the table column index because InitializeForm adds the columns
        // in table order. The index pseudo-column is handled in the branch above.
        IColumn col = _theTableControl.ITable.GetColumn(ListDisplayedColumns.SelectedIndex);
        ListDisplayedSubColumns.Enabled = ((bool)Displayed[ListDisplayedColumns.Text]);

        if (col.HasSubColumns)
        {
          // Relies on the sub-column list having a selection;
          // listDisplayedColumns_SelectedIndexChanged selects index 0 whenever the column has
          // sub-columns. The key becomes "column.sub", for example "A.B".
          IColumn sub = col.SubColumns[ListDisplayedSubColumns.SelectedIndex];
          valType = sub.Type;
          _node.Key = col + "." + sub;
        }
        else // No subcolumns
        {
          valType = col.Type;

          if (ListDisplayedColumns != null && ListDisplayedColumns.SelectedItem != null)
            _node.Key = col.ToString();
        }
      }

     _node.ComparisonValue = TextBoxValue.Text;
      string noteS = "";
      // A "!" prefix on the preview label marks a negated expression.
      if (_checkBoxNot.Checked)
      {
        char kon='!';
        noteS = kon.ToString( System.Globalization.CultureInfo.InvariantCulture);
      }

      // Only the combo that matches the value type is visible, and its text becomes the node's
      // comparison symbol.
      if (valType == Ralnedex.Table.TableColumnType.STRING)
      {
        _node.ComparisonSymbol = ComboBoxOperationString.Text;
        _labelNodeName.Text = noteS + _node.Key + @" " + ComboBoxOperationString.Text + @" " + TextBoxValue.Text;

        ComboBoxOperationString.Visible = true;
        ComboBoxOperationNumber.Visible = false;
      }
      else
      {
        _node.ComparisonSymbol = ComboBoxOperationNumber.Text;
        _labelNodeName.Text = noteS + _node.Key + " " + ComboBoxOperationNumber.Text + @" " + TextBoxValue.Text;
        ComboBoxOperationString.Visible = false;
        ComboBoxOperationNumber.Visible = true;
      }

      string value = TextBoxValue.Text;
      bool   isExpectingString  = false, isBlank = false, badNumericalType = false;
      string operationSymbol    = "";
      string comparisonErrorMsg = "";

      // The operator is read from the same combo that the type selection made visible. With no
      // selection it stays empty, which then fails the membership check below.
      if (valType == Ralnedex.Table.TableColumnType.STRING)
      {
        if (ComboBoxOperationString.SelectedIndex >= 0)
        {
          operationSymbol = ComboBoxOperationString.SelectedItem as string;
        }
      }
      else
      {
        if (ComboBoxOperationNumber.SelectedIndex >= 0)
          operationSymbol = ComboBoxOperationNumber.SelectedItem as string;
      }

      // The chosen operator must appear in the list for the value type; otherwise the error flag
      // and message stay set. Types other than STRING, INT and FLOAT skip this check.
      if (valType == Ralnedex.Table.TableColumnType.STRING)
      {
        comparisonErrorMsg = "Expecting a string comparison";
        isExpectingString = true;

        foreach (string symbol in LogicNode.ComparisonSymbolsText)
        {
          if (symbol.Equals(operationSymbol))
          {
            isExpectingString = false;
            comparisonErrorMsg = "";
            break;
          }
        }
      }
      else if (valType == Ralnedex.Table.TableColumnType.INT || valType == Ralnedex.Table.TableColumnType.FLOAT)
      {
        isExpectingString = true;
        comparisonErrorMsg = "Expecting a numerical comparison";
        foreach (string symbol in LogicNode.ComparisonSymbolsNumber)
        {
          if (symbol.Equals(operationSymbol))
          {
            isExpectingString = false;
            comparisonErrorMsg = "";
            break;
          }
        }
      }
      // Whitespace-only values count as blank.
      if (value.Trim().Length < 1) isBlank = true;
      string expectingMessage = "";

      // Verify that correct value type is selected.
      if (valType == Ralnedex.Table.TableColumnType.FLOAT)
      {
        _labelValueType.Text = "Float";
        if (FloatRegex.Match(value.Trim()).Success)
        {
          badNumericalType = false;
        }
        else
        {
          expectingMessage = "Expecting a floating point value";
          badNumericalType = true;
        }
      }
      else if (valType == Ralnedex.Table.TableColumnType.INT)
      {
        _labelValueType.Text = "Integer";
        if (IntRegex.Match(value.Trim()).Success)
        {
          badNumericalType = false;
        }
        else
        {
          expectingMessage = "Expecting an integer value";
          badNumericalType = true;
        }
      }
      else
      {
        _labelValueType.Text = "String";
        badNumericalType = false;
      }
      // The blank message replaces any type message, because an empty value would also fail the
      // numeric patterns.
      if (isBlank)
        expectingMessage = "The value can not be blank";

      // An empty message clears the ErrorProvider icon. The operator error is always shown on the
      // string combo, even for numeric columns.
      _errorProvider1.SetError(TextBoxValue, expectingMessage);
      _errorProvider1.SetError(ComboBoxOperationString, comparisonErrorMsg);


      //Disable the AddClause Button if there are any errors in the settings.
      _buttonAddNode.Enabled = !(isBlank || isExpectingString || badNumericalType);

      // don't overwritten the area holding the indexes
      if (Filter.HasSpecialKeys())
      {
        // When the filter uses special index keys, the text box shows this notice instead of the
        // filter text.
        _textBoxNode.Text = "<filter disabled! Using index filtering.>";
      }
      else
        _textBoxNode.Text = _theNode.Text;

      // With index filtering active, column selection and tree editing are locked so the
      // index-based filter is not changed.
      if (Filter.HasSpecialKeys())
      {
        ListDisplayedColumns.Enabled = false;
        ListDisplayedSubColumns.Enabled = false;
        _treeControl1.Enabled = false;
      }
      else
        _treeControl1.Enabled = true;
    }

    private void listDisplayedColumns_SelectedIndexChanged(object sender, System.EventArgs e)
    {
      // Clearing first means a column without sub-columns leaves the list empty.
      ListDisplayedSubColumns.Items.Clear();
      if (ListDisplayedColumns.SelectedIndex < 0) return;

      // The bounds check keeps the index pseudo-column, appended after the table columns, from
      // being looked up as a table column.
      if (ListDisplayedColumns.SelectedIndex < _theTableControl.ITable.NumCols &&
          _theTableControl.ITable.GetColumn(ListDisplayedColumns.SelectedIndex).HasSubColumns)
      {
        foreach (IColumn col in _theTableControl.ITable.GetColumn(ListDisplayedColumns.SelectedIndex).SubColumns)
        {

          ListDisplayedSubColumns.Items.Add(col);
        }

        // This raises listDisplayedSubColumns_SelectedIndexChanged, so UpdateControls runs before
        // the call below as well.
        ListDisplayedSubColumns.SelectedIndex = 0;
      }

      UpdateControls();
    }

    private void listDisplayedSubColumns_SelectedIndexChanged(object sender, System.EventArgs e)
    {
      UpdateControls();
    }

    private void comboBoxOperation_SelectedIndexChanged(object sender, EventArgs e)
    {
      UpdateControls();
    }

    /// <summary>
    /// Clicking "==&gt;" appends a new leaf to the tree, while clicking "Modify" (shown when a leaf
    /// is selected) edits that leaf in place.
    /// </summary>
    private void button1_Click(object sender, System.EventArgs e)
    {
      // A lowercase "and" root label is shown in upper case, and the hover label takes the root
      // label if it has none.
      if(_treeControl1.HeadNode.Label.Equals("and"))
        _treeControl1.HeadNode.Label = "AND";
      if (_treeControl1.HeadNode.MouseOverLabel == null)
      {
        _treeControl1.HeadNode.MouseOverLabel = _treeControl1.HeadNode.Label;
      }

      TreeControl.Node nodeDisplay = new TreeControl.Node(_labelNodeName.Text);
      LogicNode logicalNode = new LogicNode();

      TableColumnType valType = TableColumnType.STRING;

      // Derives the key and value type the same way UpdateControls does, so the stored node
      // matches the validated preview.
      if (ListDisplayedColumns.Text.Equals(LogicNode.IndexKey))
      {
        logicalNode.Key = LogicNode.IndexKey;
        valType = TableColumnType.INT;
      }
      else if (ListDisplayedColumns.SelectedItem is string)// SubColumn selected. Get the Column from the table if possible.
      {
        IColumn sub = _theTableControl.ITable.GetColumn(ListDisplayedColumns.SelectedIndex).SubColumns[
            ListDisplayedSubColumns.SelectedIndex];
        logicalNode.Key = ListDisplayedColumns.SelectedItem + "." + sub;
        valType = sub.Type;
      }
      else // A Column is selected
      {
        IColumn col = _theTableControl.ITable.GetColumn(ListDisplayedColumns.SelectedIndex);

        if (col.HasSubColumns)
        {
          IColumn sub = col.SubColumns[ListDisplayedSubColumns.SelectedIndex];
          logicalNode.Key = col + "." + sub;
          valType = sub.Type;
        }
        else // No subcolumns
        {
          valType = col.Type;

          if (ListDisplayedColumns != null && ListDisplayedColumns.SelectedItem != null)
            logicalNode.Key = col.ToString();
        }
      }
      if (valType == Ralnedex.Table.TableColumnType.STRING)
      {
        logicalNode.ComparisonSymbol = ComboBoxOperationString.Text;
      }
      else
      {
        logicalNode.ComparisonSymbol = ComboBoxOperationNumber.Text;
      }

      logicalNode.ComparisonValue = TextBoxValue.Text;
      logicalNode.InvertResult = _checkBoxNot.Checked;
      nodeDisplay.Tag = logicalNode;

      if (this._nodeSelected != null)
      {
        // For a selected branch, the branch takes the action chosen in the combo and the new leaf
        // goes into the tree's active branch.
        if (_nodeSelected.IsBranch)
        {
          _nodeSelected.Label = ComboBoxAction.Text;
          _theNode.Add(logicalNode);
          
          _treeControl1.ActiveBranch.AddChild(logicalNode.Text, logicalNode, false);
        }
        else
        {
          // Modifying a leaf edits its tagged LogicNode in place, so the tree and the model share
          // the change, then refreshes both labels.
          LogicNode selectedNode = _nodeSelected.Tag as LogicNode;

          if (valType == Ralnedex.Table.TableColumnType.STRING)
          {
            selectedNode.ComparisonSymbol = ComboBoxOperationString.Text;
          }
          else
          {
            selectedNode.ComparisonSymbol = ComboBoxOperationNumber.Text;
          }

          selectedNode.ComparisonValue = TextBoxValue.Text;
          selectedNode.InvertResult = _checkBoxNot.Checked;
          selectedNode.Key = logicalNode.Key;
          _nodeSelected.Label = selectedNode.NodeText;
          _nodeSelected.MouseOverLabel = _nodeSelected.Label;
        }
      }
      else
      {
        _theNode.Add(logicalNode);
        _treeControl1.ActiveBranch.AddChild(logicalNode.Text, logicalNode, false);
      }
      // Rebuilds _theNode from the tree, so the model matches whatever the tree now holds.
      UpdateDisplayFromNode();
      _treeControl1.Redraw();
    }
    
    private void ModelToTree()
    {
      // The tree is cleared and drawn again from _theNode, so earlier tree edits not reflected in
      // the model are discarded.
      _treeControl1.Clear();
      if (_theNode.HasSpecialKeys())
      {
        // An index-based filter is shown only as a placeholder root label, with no children.
        _treeControl1.ActiveBranch.Label = "<Disabled - using index filter.>";

      }
      else
      {
        _treeControl1.ActiveBranch.Label = _theNode.ActionSymbol;
        AddBranch(_theNode, _treeControl1.ActiveBranch);
      }
      _treeControl1.Invalidate();
      _treeControl1.Redraw();
    }

    private static void AddBranch(LogicNode node, TreeControl.Node addNode)
    {
      // Walks the children in order. Leaves become tree leaves and sub-expressions become branches
      // that are filled recursively, each tree node tagged with its LogicNode.
      for (int i = 0; i < node.NodeList.Count; i++)
      {
        LogicNode child = node.NodeList[i];
        if (child.Leaf)
        {
          string text = child.Text;
          // Long leaf labels are shortened: a 55-character text shows as its first 40 characters
          // followed by "...".
          if (text.Length > 40)
          {
            text = text.Substring(0, 40) + "...";
          }
          addNode.AddChild(text, child, false);
        }
        else
        {
          TreeControl.Node childNode = addNode.AddChild(child.ActionSymbol, child, true);
          AddBranch(child, childNode);
        } 
      }// for
    }

    private void AddLeaf(LogicNode node, TreeControl.Node addNode)
    {
      addNode.AddChild(node.Text, node, false);
    }

    /// <summary>
    /// Turns the tree back into the model: the root label becomes the top action symbol, and the
    /// children are copied by AddNodesFromControl.
    /// </summary>
    public void UpdateDisplayFromNode()
    {
      _theNode.Clear();
      _theNode.ActionSymbol = _treeControl1.HeadNode.Label;
      
      AddNodesFromControl(_treeControl1.HeadNode, _theNode);
      _textBoxNode.Text = _theNode.Text;
    }

    /// <summary>
    /// Creates a tree node for each LogicNode and links the two both ways. It requires the parent
    /// LogicNode to already hold a TreeNode, because each new node is attached under it.
    /// </summary>
    private void RecursiveNodeAdd(LogicNode lNode)
    {
      TreeControl.Node newParent = null;
      newParent = new TreeControl.Node(lNode.NodeText);
      lNode.TreeNode = newParent;
      newParent.Tag = lNode;
      if (newParent.Parent == null)
      {
        lNode.ParentNode.TreeNode.Nodes.Add(newParent);
      }

      foreach (LogicNode logNode in lNode.NodeList)
      {
        RecursiveNodeAdd(logNode);
      }
    }

    private void buttonClearAll_Click(object sender, System.EventArgs e)
    {
      // Resets the selection and button text along with the model and the tree, so the next add
      // goes to the cleared root.
      _nodeSelected = null;
      _buttonAddNode.Text = "==>";
      _theNode.Clear();
      _textBoxNode.Text = _theNode.Text;
      _treeControl1.Clear();
    }

    private void buttonDeleteNode_Click(object sender, System.EventArgs e)
    {
      // Only re-syncs the model from the tree; the tree itself is not changed here.
      UpdateDisplayFromNode();
    }

    private void actionItem_Click(object sender, EventArgs e)
    {
      // Branches are relabeled with the chosen action. Leaves without a tag are ignored, and the
      // others only trigger a resync.
      if (null == _treeControl1.CurrentNode) return;

      if (_treeControl1.CurrentNode.IsBranch)
      {
        _treeControl1.CurrentNode.Label = (sender as MenuItem).Text;
        _treeControl1.CurrentNode.MouseOverLabel = _treeControl1.CurrentNode.Label;
        UpdateDisplayFromNode();
        return;
      }
      else
      {
        if (null == _treeControl1.CurrentNode.Tag) return;
        UpdateDisplayFromNode();
      }
    }

    private void comparisonItem_Click(object sender, EventArgs e)
    {
      // Only re-syncs the model from the tree.
      UpdateDisplayFromNode();
    }

    private void menuItem7_Click(object sender, EventArgs e)
    {
      buttonDeleteNode_Click(sender, e);
    }

    private void menuItemClearAllNodes_Click(object sender, EventArgs e)
    {
      buttonClearAll_Click(sender, e);
    }

    private void menuItemChangeValue_Click(object sender, EventArgs e)
    {
    }

    private void menuItemRename_Click(object sender, EventArgs e)
    {
    }

    private void menuItemDefaultName_Click(object sender, EventArgs e)
    {
      UpdateDisplayFromNode();
    }

    private void buttonAddBranch_Click(object sender, EventArgs e)
    {
      // The new branch becomes the active branch, so later leaves added through the active branch
      // go into it. It has no tag; AddNodesFromControl creates its LogicNode from the label.
      _treeControl1.ActiveBranch = _treeControl1.ActiveBranch.AddChild(ComboBoxAction.Text, null, true);
      UpdateDisplayFromNode();
      _treeControl1.Redraw();
    }


    /// <summary>
    /// Branches become new LogicNodes whose ActionSymbol is the upper-cased label, and leaves add
    /// their tagged LogicNode object itself to the target. An empty branch is still added, with no
    /// children.
    /// </summary>
    private static void AddNodesFromControl(TreeControl.Node parent, LogicNode targetNode)
    {
      foreach (TreeControl.Node child in parent.Children)
      {
        LogicNode tempNode;
        if (child.IsBranch)
        {
          tempNode = new LogicNode {ActionSymbol = child.Label.ToUpper()};
          targetNode.Add(tempNode);
          if (child.Children.Count > 0)
          {
            AddNodesFromControl(child, tempNode);
          }
        }
        else
        {
          targetNode.Add(child.Tag as LogicNode);
        }
      }
    }

    private void treeControl1_BranchSelected(TreeControl.Node node)
    {

    }

    /// <summary>
    /// Stores the selection and resets the button to add mode. For a leaf, the button switches to
    /// "Modify" and the leaf's values are loaded into the inputs.
    /// </summary>
    private void treeControl1_NodeSelected(TreeControl.Node node)
    {
      _nodeSelected = node;
      _buttonAddNode.Text = "==>";
      _buttonAddNode.Enabled = true;

      if (null == node) return;

      LogicNode logicNode = node.Tag as LogicNode;

      if (node.IsBranch)
      {
        return;
      }

      // Node is not a branch
      _buttonAddNode.Text = "Modify";
      // Setting these inputs raises their change handlers, so UpdateControls revalidates as the
      // leaf loads.
      TextBoxValue.Text = logicNode.ComparisonValue.ToString();
      ComboBoxOperationNumber.Text = logicNode.ComparisonSymbol.ToString();
      ComboBoxOperationString.Text = logicNode.ComparisonSymbol.ToString();
      _checkBoxNot.Checked = logicNode.InvertResult;
      string key = logicNode.Key;

      // A key such as "A.B" selects column "A" and sub-column "B". Only the first two
      // dot-separated parts are used.
      if (key.IndexOf(".") >= 0)
      {
        ListDisplayedColumns.Text = key.Split('.')[0];
        ListDisplayedSubColumns.Text = key.Split('.')[1];
      }
      else
        ListDisplayedColumns.Text = key;

    }

    private void BasicFilterForm_Activated(object sender, EventArgs e)
    {
      // The title set by the designer is replaced whenever the form is activated.
      this.Text = @"Filter Table Rows";
    }

    private void menuItemShowAdvanced_Click(object sender, EventArgs e)
    {
      // Toggles the index pseudo-column at the end of the column list. Removing it looks it up by
      // value, so it is removed only if present.
      _menuItemShowAdvanced.Checked = !_menuItemShowAdvanced.Checked;
      if (_menuItemShowAdvanced.Checked)
      {
        ListDisplayedColumns.Items.Add(LogicNode.IndexKey);
      }
      else
      {
        int indexDisplayColumn = ListDisplayedColumns.Items.IndexOf(LogicNode.IndexKey);
        if (indexDisplayColumn >= 0) ListDisplayedColumns.Items.RemoveAt(indexDisplayColumn);
      }
    }

    private void comboBoxFilterNames_SelectedIndexChanged(object sender, EventArgs e)
    {
      // Load and Delete apply only to saved filters, so both stay disabled for the NewFilter
      // entry.
      if (_comboBoxFilterNames.Text.Equals(NewFilter))
      {
        _buttonLoad.Enabled = false;
        _buttonDeleteFilter.Enabled = false;
      }
      else
      {
        _buttonDeleteFilter.Enabled = true;
        _buttonLoad.Enabled = true;
      }
    }

    private void buttonSave_Click(object sender, EventArgs e)
    {
      string filterName = _comboBoxFilterNames.Text;
      // A new filter asks for a name. Cancelling the prompt aborts the save, and the name becomes
      // "<name>.flt" in the filter directory.
      if (filterName.Equals(NewFilter))
      {
        TextInputForm form = new TextInputForm(false) { Text = @"Enter Name for Filter", InputValue = "" };

        if (DialogResult.OK != form.ShowDialog(this)) return;
        filterName = Path.Combine(BaseFilterDirectory(), form.InputValue + FilterExtension);
      }
      else
      {
        filterName = Path.Combine(BaseFilterDirectory(), filterName + FilterExtension);
      }

      // An existing file is overwritten only after the user answers Yes.
      if (File.Exists(filterName))
      {
        DialogResult result = MessageBox.Show(this, "Do you want to overwrite the filter \"" + filterName + "\"?",
            "File Exists!", MessageBoxButtons.YesNo);
        if (result == DialogResult.No) return;
      }

      // The whole filter is stored as its Text on a single line, the form that buttonLoad_Click
      // reads back.
      using (StreamWriter writer = new StreamWriter(filterName, false))
        writer.WriteLine(Filter.Text);

      // Refreshes the list so a newly saved name appears.
      UpdateFilterNames();
    }

    private void buttonLoad_Click(object sender, EventArgs e)
    {
      string filterName = Path.Combine(BaseFilterDirectory(), _comboBoxFilterNames.Text + FilterExtension);
      using (StreamReader reader = new StreamReader(filterName))
      {
        // Only the first line is read. Assigning it to Filter.Text rebuilds the filter from that
        // text.
        string line = reader.ReadLine();
        _theNode.Clear();

        Filter.Text = line;
      }

      // The tree and controls are redrawn from the loaded model; the cancel snapshot is not
      // changed.
      ModelToTree();
      UpdateControls();
    }

    private void buttonDeleteFilter_Click(object sender, EventArgs e)
    {
      if (_comboBoxFilterNames.Text.Equals(NewFilter))
      {
        MessageBox.Show(this, @"Please select a valid Filter Name.", "Invalid Filter Name", MessageBoxButtons.OKCancel);
      }
      else
      {
        string filterName = Path.Combine(BaseFilterDirectory(), _comboBoxFilterNames.Text + FilterExtension);
        DialogResult result = MessageBox.Show(this, @"Are you sure you want to delete Filter named '" +  _comboBoxFilterNames.Text + @"'?",
            "Delete Saved Filter", MessageBoxButtons.OKCancel);
        if (result != DialogResult.OK) return;
        File.Delete(filterName);
        // The selection goes back to NewFilter, which disables Load and Delete, before the list is
        // rebuilt.
        _comboBoxFilterNames.SelectedIndex = 0;
        UpdateFilterNames();
      }
    }

    private void treeControl1_NodeDeleted(TreeControl.Node node)
    {
      // After a node is deleted in the tree, the model is rebuilt and the selection is cleared so
      // later adds go to the active branch.
      UpdateDisplayFromNode();
      treeControl1_NodeSelected(null);
    }

    private void buttonCancel_Click(object sender, EventArgs e)
    {
      // Restores a copy of the snapshot. The button's DialogResult is Cancel, which closes the
      // dialog.
      _theNode = new LogicNode(_saveNode);
    }


    private void checkBoxNot_CheckedChanged(object sender, EventArgs e)
    {
      string noteS = "";
      if (_checkBoxNot.Checked)
      {
        char kon='!';
        noteS = kon.ToString(System.Globalization.CultureInfo.InvariantCulture);
      }
      // Refreshes the preview label from _node.Key and the number-operator combo text.
      _labelNodeName.Text = noteS + _node.Key + " " + ComboBoxOperationNumber.Text + @" " + TextBoxValue.Text;
    }

    private void checkBoxInvertExpression_CheckedChanged(object sender, EventArgs e)
    {
      // Stores the whole-expression inversion on the root node, then re-syncs the model and the
      // controls.
      _theNode.InvertResult = _checkBoxInvertExpression.Checked;
      UpdateDisplayFromNode();
      UpdateControls();
    }
  }// class
}// ns
