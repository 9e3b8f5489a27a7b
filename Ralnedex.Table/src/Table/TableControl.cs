/*
 * A WinForms user control that paints an ITable as a scrollable grid with two-level column
 * headers. Users can select, sort, filter, reorder, resize, copy, export and mark its rows and
 * columns. Three structures drive it: _displayColOrder and _displaySubColOrder give the on-screen
 * column order, _displayRowOrder maps each display position to a table row, and _rowSelected is
 * indexed by table row rather than by display position. Sorting and filtering never reorder the
 * table itself; they replace _displayRowOrder, and painting walks only the visible slice of these
 * arrays, caching cell text in _hashtable until ClearHash. Changes reach other views through an
 * EventDispatcher and reach the owner through TableDirtyEvent via DoDirty, and many public entry
 * points first marshal themselves onto the UI thread with Invoke.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;

using Ralnedex.InterOp.Common;
using Ralnedex.LogicEvaluation;
using Ralnedex.UI.Utils;

namespace Ralnedex.Table
{
    /// <summary>
    /// Implements ITableEventObserver so that an EventDispatcher can push selection, mark and
    /// row-order changes from other views into this grid; the constructor registers the control
    /// with its own dispatcher.
    /// </summary>
    public class TableControl : UserControl, ITableEventObserver
    {
        /// <summary>
        /// Parameterless callback raised through DoDirty whenever sorting, filtering, column
        /// layout, header heights, marks or cell values change.
        /// </summary>
        public delegate void TableDirtyHandler();
        /// <summary>
        /// Used by updateAfterChange to marshal Invalidate(bool) onto the UI thread.
        /// </summary>
        private delegate void BoolMethod(bool val);
        /// <summary>
        /// Used by ClearSelected to call itself again on the UI thread with the same argument.
        /// </summary>
        private delegate void ClearDelegate(bool val);
        /// <summary>
        /// Signature of the CalculateClicked event: a sender and an array of indices.
        /// </summary>
        public delegate void CalculateHandler(object obj, int[] indices);
        private TableDirtyHandler tableDirtyHandler;
        /// <summary>
        /// Adds and removes handlers without a lock. Each accessor builds a new combined delegate
        /// and swaps it in with CompareExchange, retrying whenever another thread replaced the
        /// field in the meantime, so concurrent subscriptions are not lost.
        /// </summary>
        public event TableDirtyHandler TableDirtyEvent
        {
            add
            {
                TableDirtyHandler oldHandler;
                TableDirtyHandler curHandler = tableDirtyHandler;
                do
                {
                    oldHandler = curHandler;
                    TableDirtyHandler newDelegate = (TableDirtyHandler)System.Delegate.Combine(oldHandler, value);
                    curHandler = System.Threading.Interlocked.CompareExchange<TableDirtyHandler>(ref tableDirtyHandler, newDelegate, oldHandler);
                }
                while (curHandler != oldHandler);
            }
            remove
            {
                TableDirtyHandler oldHandler;
                TableDirtyHandler curHandler = tableDirtyHandler;
                do
                {
                    oldHandler = curHandler;
                    TableDirtyHandler newDelegate = (TableDirtyHandler)System.Delegate.Remove(oldHandler, value);
                    curHandler = System.Threading.Interlocked.CompareExchange<TableDirtyHandler>(ref tableDirtyHandler, newDelegate, oldHandler);
                }
                while (curHandler != oldHandler);
            }
        }
        /// <summary>
        /// Default field separator for exported text files; doExport switches to a comma for .csv
        /// files.
        /// </summary>
        private const char itemDelimiter = '\t';
        private const char stringDelimiter = '"';
        /// <summary>
        /// Separates the column name from its label in parent header text, putting the label on a
        /// second line.
        /// </summary>
        private const string lineDelimiter = "\r\n";
        /// <summary>
        /// Joins a parent column name and a sub-column name into the parent.sub key form that
        /// RunFilter matches against filter keys.
        /// </summary>
        private const char titleDelimiter = '.';
        /// <summary>
        /// Filter key under which RunFilter exposes the 1-based row number.
        /// </summary>
        private const string indexMarker = "Index";
        private const int pixelBuffer = 10;
        /// <summary>
        /// Data source. Most members dereference it without a check, so it must be set before the
        /// control is shown or used.
        /// </summary>
        protected ITable _ITable;
        #region control members
        /// <summary>
        /// Double-buffered drawing surface; all cell and header painting and all mouse handling
        /// happen on it.
        /// </summary>
        protected TableControl.DoubleBufferPanel TablePanel;
        /// <summary>
        /// Sum of displayed column widths in pixels, recomputed by calculateTableWidth and used as
        /// the horizontal scroll range.
        /// </summary>
        protected int _tableWidth;
        /// <summary>
        /// Column whose header is being dragged to a new position; set on header click and cleared
        /// on mouse-up.
        /// </summary>
        protected IColumn _dragCol;
        /// <summary>
        /// Column whose right edge is being dragged to change its width.
        /// </summary>
        protected IColumn _dragColWidthCol;
        protected BasicFilterForm _filterForm;
        protected SortByDlg sortDlg;
        protected System.Windows.Forms.Panel panel1;
        protected System.Windows.Forms.VScrollBar vScrollBar;
        protected System.Windows.Forms.HScrollBar hScrollBar;
        protected System.Windows.Forms.ContextMenu contextMenu1;
        /// <summary>
        /// Table row index, not display position, of the current single selection, or -1 when there
        /// is none.
        /// </summary>
        protected int _selectedRowIndex = -1;
        /// <summary>
        /// Display position of the anchor row used by keyboard moves, shift-click ranges and
        /// ensureVisible; -1 when unset.
        /// </summary>
        protected int _lastSelectedDisplayRow = -1;
        /// <summary>
        /// Selection flags indexed by table row; AdjustRowSelected resizes the array whenever its
        /// length differs from ITable.NumRows.
        /// </summary>
        protected bool[] _rowSelected = new bool[0];
        /// <summary>
        /// Per-table-row flag that paints a row in grey italics.
        /// </summary>
        protected bool[] _rowItalicized = new bool[0];
        /// <summary>
        /// Top-level column indices in on-screen order.
        /// </summary>
        protected int[] _displayColOrder = new int[0];
        /// <summary>
        /// For each top-level column index, the on-screen order of its sub-column indices; the list
        /// is empty for columns without sub-columns.
        /// </summary>
        protected List<List<int>> _displaySubColOrder = new List<List<int>>();
        protected int[] _defaultOrder = new int[0];
        /// <summary>
        /// Maps display position to table row. Sorting and filtering replace this array and leave
        /// the table untouched.
        /// </summary>
        protected int[] _displayRowOrder = new int[0];
        /// <summary>
        /// Cache of formatted cell text keyed by row_col or row_col_sub, filled during painting.
        /// </summary>
        protected System.Collections.Hashtable _hashtable = new System.Collections.Hashtable();
        /// <summary>
        /// Last pointer position over the panel, updated on every mouse move.
        /// </summary>
        protected int _lastMouseX = -1;
        protected int _lastMouseY = -1;
        /// <summary>
        /// Pointer x of a column-header drag in panel coordinates; Int32.MinValue means no drag is
        /// in progress.
        /// </summary>
        protected int _dragColX = Int32.MinValue;
        /// <summary>
        /// Screen x of the drop marker drawn during a header drag; Int32.MinValue hides it.
        /// </summary>
        protected int _dragColToX = Int32.MinValue;
        /// <summary>
        /// Content x of the left edge of the column found by ptNearColumnEdge; width dragging
        /// measures from this edge.
        /// </summary>
        protected int _dragOriginalX = -1;
        //This value must stay high to work around a memory usage issue with DrawString on X windows
        protected int _rowHeight = 25;
        /// <summary>
        /// Total header height including the parent-header band at the top; data rows start below
        /// it.
        /// </summary>
        protected int _headerHeight = 60;
        /// <summary>
        /// True while the bottom edge of the header area is being dragged.
        /// </summary>
        protected bool _draggingHeader;
        /// <summary>
        /// True while the boundary between the parent-header band and the sub-header band is being
        /// dragged.
        /// </summary>
        protected bool _draggingParentHeader;
        /// <summary>
        /// Set when a mouse-down selects a header that was not already selected, so the following
        /// mouse-up does not toggle it straight back off.
        /// </summary>
        protected bool _bSelectedStateChanged;
        /// <summary>
        /// Anchor for shift-click column ranges, and the column that the header context menu acts
        /// on.
        /// </summary>
        protected IColumn _lastColSelected;
        /// <summary>
        /// Set when the pointer moves with the left button down; a header click that turned into a
        /// drag is not deselected on mouse-up.
        /// </summary>
        protected bool _mouseDragged;
        /// <summary>
        /// Color.Orange with green and blue each raised by 70, giving (255, 235, 70); used to fill
        /// cells of selected columns.
        /// </summary>
        private Color _highlightColColor = Color.FromArgb(Color.Orange.R, Color.Orange.G + 70, Color.Orange.B + 70);
        private System.Windows.Forms.ToolBar toolBar1;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.Panel spacer;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Panel vspacer;
        private System.Windows.Forms.ToolBarButton tbSelectAll;
        private System.Windows.Forms.ToolBarButton tbCopy;
        private System.Windows.Forms.ToolBarButton tbExport;
        private System.Windows.Forms.ToolBarButton toolBarButton1;
        private System.Windows.Forms.ToolBarButton tbSortUp;
        private System.Windows.Forms.ToolBarButton tbSortDown;
        private System.Windows.Forms.ToolBarButton tbSort;
        private System.Windows.Forms.ToolBarButton toolBarButton2;
        private System.Windows.Forms.ToolBarButton tbScatterPlot;
        private System.Windows.Forms.ToolBarButton tbBoxPlot;
        private System.Windows.Forms.ToolBarButton toolBarButton3;
        private System.Windows.Forms.ToolBarButton tbColumnChooser;
        private System.Windows.Forms.ToolBarButton tbFilter;
        private System.Windows.Forms.ToolBarButton tbClearFilter;
        private System.Windows.Forms.ToolBarButton toolBarButton4;
        private System.Windows.Forms.ToolBarButton tbMoveUp;
        private System.Windows.Forms.ToolBarButton tbMoveDown;
        private System.Windows.Forms.ContextMenu contextMenuMarkRow;
        private System.Windows.Forms.MenuItem miColumnStats;
        private System.Windows.Forms.StatusBar statusBarTable;
        private System.Windows.Forms.StatusBarPanel statusBarPanelRows;
        private System.Windows.Forms.StatusBarPanel statusBarPanelDisplayed;
        private System.Windows.Forms.StatusBarPanel statusBarPanelSelected;
        private System.Windows.Forms.StatusBarPanel statusBarPanelFilter;
        protected System.Windows.Forms.ContextMenu contextMenu2;
        private System.Windows.Forms.MenuItem menuItemFilterSelected;
        private System.Windows.Forms.MenuItem miFind;
        private System.Windows.Forms.StatusBarPanel statusBarPanelProgress;
        private System.Windows.Forms.MenuItem miDateFormat;
        private System.ComponentModel.IContainer components;
        #endregion

        /// <summary>
        /// True when at least one selected row is among the displayed rows; RunFilter recomputes it
        /// and the row-selection paths set it.
        /// </summary>
        private bool SelectedRowShowing = false;
        /// <summary>
        /// Brush kept in step with _highlightColColor by the HighlightedColumnColor setter.
        /// </summary>
        private System.Drawing.Brush _highlightColBrush;

        public bool IsAnySelectedRowShowing
        {
            get
            {
                return SelectedRowShowing;
            }
        }

        #region TableControl initialization
        /// <summary>
        /// The designer layout is built first, then the filter form and an EventDispatcher that
        /// receives this control as an observer. Assigning contextMenu2 to TableContextMenu hooks
        /// its Popup to the marking handler and makes it the row context menu.
        /// </summary>
        public TableControl()
        {
            InitializeComponent();
            _highlightColBrush = new SolidBrush(_highlightColColor);
            if (_filterForm == null)
            {
                _filterForm = new BasicFilterForm(this);
            }

            _dispatcher = new EventDispatcher(this);
            _dispatcher.Add(this);

            TableContextMenu = contextMenu2;
            SelectedRowShowing = false;
        }
        #endregion

        #region members specific to video example
        /// <summary>
        /// Returns the inner drawing panel rather than this control.
        /// </summary>
        public System.Windows.Forms.Control Panel
        {
            get
            {
                return TablePanel;
            }
        }

        /// <summary>
        /// Row markings held by the dispatcher, or null when no dispatcher is attached.
        /// </summary>
        public RowMarking TheMarkings
        {
            get
            {
                if (_dispatcher == null)
                {
                    return null;
                }
                return _dispatcher.TheMarkings;
            }
        }

        /// <summary>
        /// Column order as text. Each index is followed by a comma, and the last comma is removed
        /// before the closing brace, so the order {2,0,1} gives "{2,0,1}".
        /// </summary>
        protected string ColOrderString
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("{");
                foreach (int i in _displayColOrder)
                {
                    sb.Append(i + ",");
                }
                sb.Remove(sb.Length - 1, 1);
                sb.Append("}");
                return sb.ToString();
            }
        }

        /// <summary>
        /// Disposes the designer components; any exception during disposal is discarded.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    if (components != null)
                    {
                        components.Dispose();
                    }
                }
                base.Dispose(disposing);
            }
            catch { }
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TableControl));
            this.vScrollBar = new System.Windows.Forms.VScrollBar();
            this.panel1 = new System.Windows.Forms.Panel();
            this.hScrollBar = new System.Windows.Forms.HScrollBar();
            this.spacer = new System.Windows.Forms.Panel();
            this.contextMenu1 = new System.Windows.Forms.ContextMenu();
            this.miFind = new System.Windows.Forms.MenuItem();
            this.miColumnStats = new System.Windows.Forms.MenuItem();
            this.miDateFormat = new System.Windows.Forms.MenuItem();
            this.toolBar1 = new System.Windows.Forms.ToolBar();
            this.tbSelectAll = new System.Windows.Forms.ToolBarButton();
            this.tbCopy = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton1 = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton2 = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton3 = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton4 = new System.Windows.Forms.ToolBarButton();
            this.tbSortUp = new System.Windows.Forms.ToolBarButton();
            this.tbSortDown = new System.Windows.Forms.ToolBarButton();
            this.tbSort = new System.Windows.Forms.ToolBarButton();
            this.tbScatterPlot = new System.Windows.Forms.ToolBarButton();
            this.tbBoxPlot = new System.Windows.Forms.ToolBarButton();
            this.tbColumnChooser = new System.Windows.Forms.ToolBarButton();
            this.tbFilter = new System.Windows.Forms.ToolBarButton();
            this.tbClearFilter = new System.Windows.Forms.ToolBarButton();
            this.tbMoveDown = new System.Windows.Forms.ToolBarButton();
            this.tbMoveUp = new System.Windows.Forms.ToolBarButton();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.tbExport = new System.Windows.Forms.ToolBarButton();
            this.panel2 = new System.Windows.Forms.Panel();
            this.vspacer = new System.Windows.Forms.Panel();
            this.contextMenuMarkRow = new System.Windows.Forms.ContextMenu();
            this.statusBarTable = new System.Windows.Forms.StatusBar();
            this.statusBarPanelRows = new System.Windows.Forms.StatusBarPanel();
            this.statusBarPanelDisplayed = new System.Windows.Forms.StatusBarPanel();
            this.statusBarPanelSelected = new System.Windows.Forms.StatusBarPanel();
            this.statusBarPanelProgress = new System.Windows.Forms.StatusBarPanel();
            this.statusBarPanelFilter = new System.Windows.Forms.StatusBarPanel();
            this.contextMenu2 = new System.Windows.Forms.ContextMenu();
            this.menuItemFilterSelected = new System.Windows.Forms.MenuItem();
            this.TablePanel = new Ralnedex.Table.TableControl.DoubleBufferPanel();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanelRows)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanelDisplayed)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanelSelected)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanelProgress)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanelFilter)).BeginInit();
            this.SuspendLayout();
            // 
            // vScrollBar
            // 
            this.vScrollBar.Dock = System.Windows.Forms.DockStyle.Fill;
            this.vScrollBar.Location = new System.Drawing.Point(0, 56);
            this.vScrollBar.Name = "vScrollBar";
            this.vScrollBar.Size = new System.Drawing.Size(16, 324);
            this.vScrollBar.TabIndex = 1;
            this.vScrollBar.Scroll += new System.Windows.Forms.ScrollEventHandler(this.vScrollBar_Scroll);
            this.vScrollBar.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TableControl_KeyDown);
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            this.panel1.Controls.Add(this.hScrollBar);
            this.panel1.Controls.Add(this.spacer);
            this.panel1.Location = new System.Drawing.Point(0, 408);
            this.panel1.Name = "panel1";
            this.panel1.Padding = new System.Windows.Forms.Padding(0, 0, 17, 0);
            this.panel1.Size = new System.Drawing.Size(456, 16);
            this.panel1.TabIndex = 2;
            // 
            // hScrollBar
            // 
            this.hScrollBar.Dock = System.Windows.Forms.DockStyle.Fill;
            this.hScrollBar.Location = new System.Drawing.Point(72, 0);
            this.hScrollBar.Name = "hScrollBar";
            this.hScrollBar.Size = new System.Drawing.Size(367, 16);
            this.hScrollBar.TabIndex = 1;
            this.hScrollBar.Scroll += new System.Windows.Forms.ScrollEventHandler(this.hScrollBar_Scroll);
            // 
            // spacer
            // 
            this.spacer.BackColor = System.Drawing.Color.LightGray;
            this.spacer.Dock = System.Windows.Forms.DockStyle.Left;
            this.spacer.Location = new System.Drawing.Point(0, 0);
            this.spacer.Name = "spacer";
            this.spacer.Size = new System.Drawing.Size(72, 16);
            this.spacer.TabIndex = 0;
            // 
            // contextMenu1
            // 
            this.contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.miFind,
            this.miColumnStats,
            this.miDateFormat});
            this.contextMenu1.Popup += new System.EventHandler(this.contextMenu1_Popup);
            // 
            // miFind
            // 
            this.miFind.Index = 0;
            this.miFind.Text = "Find...";
            this.miFind.Click += new System.EventHandler(this.miFind_Click);
            // 
            // miColumnStats
            // 
            this.miColumnStats.Index = 1;
            this.miColumnStats.Text = "Column Statistics...";
            this.miColumnStats.Click += new System.EventHandler(this.miColumnStats_Click);
            // 
            // miDateFormat
            // 
            this.miDateFormat.Index = 2;
            this.miDateFormat.Text = "Date Format...";
            this.miDateFormat.Click += new System.EventHandler(this.miDateFormat_Click);
            // 
            // toolBar1
            // 
            this.toolBar1.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
            this.toolBar1.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
            this.tbSelectAll,
            this.tbCopy,
            this.tbExport,
            this.toolBarButton1,
            this.tbSortUp,
            this.tbSortDown,
            this.tbSort,
            this.toolBarButton2,
            this.tbScatterPlot,
            this.tbBoxPlot,
            this.toolBarButton3,
            this.tbColumnChooser,
            this.tbFilter,
            this.tbClearFilter,
            this.toolBarButton4,
            this.tbMoveDown,
            this.tbMoveUp});
            this.toolBar1.ButtonSize = new System.Drawing.Size(24, 24);
            this.toolBar1.DropDownArrows = true;
            this.toolBar1.ImageList = this.imageList1;
            this.toolBar1.Location = new System.Drawing.Point(0, 0);
            this.toolBar1.Name = "toolBar1";
            this.toolBar1.ShowToolTips = true;
            this.toolBar1.Size = new System.Drawing.Size(456, 28);
            this.toolBar1.TabIndex = 5;
            this.toolBar1.Wrappable = false;
            this.toolBar1.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar1_ButtonClick);
            // 
            // tbSelectAll
            // 
            this.tbSelectAll.ImageIndex = 17;
            this.tbSelectAll.Name = "tbSelectAll";
            this.tbSelectAll.ToolTipText = "Select All Rows";
            // 
            // tbCopy
            // 
            this.tbCopy.ImageIndex = 0;
            this.tbCopy.Name = "tbCopy";
            this.tbCopy.ToolTipText = "Copy Selected Rows to Clipboard";
            // 
            // toolBarButton1
            // 
            this.toolBarButton1.Name = "toolBarButton1";
            this.toolBarButton1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // toolBarButton2
            // 
            this.toolBarButton2.Name = "toolBarButton2";
            this.toolBarButton2.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // toolBarButton3
            // 
            this.toolBarButton3.Name = "toolBarButton3";
            this.toolBarButton3.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // toolBarButton4
            // 
            this.toolBarButton4.Name = "toolBarButton4";
            this.toolBarButton4.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // tbSortUp
            // 
            this.tbSortUp.ImageIndex = 3;
            this.tbSortUp.Name = "tbSortUp";
            this.tbSortUp.ToolTipText = "Sort Column (Ascending)";
            // 
            // tbSortDown
            // 
            this.tbSortDown.ImageIndex = 5;
            this.tbSortDown.Name = "tbSortDown";
            this.tbSortDown.ToolTipText = "Sort Column (Descending)";
            // 
            // tbSort
            // 
            this.tbSort.ImageIndex = 19;
            this.tbSort.Name = "tbSort";
            this.tbSort.ToolTipText = "Sort by Column(s)...";
            // 
            // tbScatterPlot
            // 
            this.tbScatterPlot.ImageIndex = 16;
            this.tbScatterPlot.Name = "tbScatterPlot";
            this.tbScatterPlot.ToolTipText = "Scatter Plot...";
            // 
            // tbBoxPlot
            // 
            this.tbBoxPlot.ImageIndex = 27;
            this.tbBoxPlot.Name = "tbBoxPlot";
            this.tbBoxPlot.ToolTipText = "Box Plot...";
            // 
            // tbColumnChooser
            // 
            this.tbColumnChooser.ImageIndex = 9;
            this.tbColumnChooser.Name = "tbColumnChooser";
            this.tbColumnChooser.ToolTipText = "Column Chooser...";
            // 
            // tbFilter
            // 
            this.tbFilter.ImageIndex = 25;
            this.tbFilter.Name = "tbFilter";
            this.tbFilter.ToolTipText = "Filter Rows...";
            // 
            // tbClearFilter
            // 
            this.tbClearFilter.ImageIndex = 22;
            this.tbClearFilter.Name = "tbClearFilter";
            this.tbClearFilter.ToolTipText = "Clear Filter";
            // 
            // tbMoveDown
            // 
            this.tbMoveDown.ImageIndex = 30;
            this.tbMoveDown.Name = "tbMoveDown";
            this.tbMoveDown.ToolTipText = "Move Thumbnail Selection Down";
            // 
            // tbMoveUp
            // 
            this.tbMoveUp.ImageIndex = 31;
            this.tbMoveUp.Name = "tbMoveUp";
            this.tbMoveUp.ToolTipText = "Move Thumbnail Selection Up";
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "");
            this.imageList1.Images.SetKeyName(1, "");
            this.imageList1.Images.SetKeyName(2, "");
            this.imageList1.Images.SetKeyName(3, "");
            this.imageList1.Images.SetKeyName(4, "");
            this.imageList1.Images.SetKeyName(5, "");
            this.imageList1.Images.SetKeyName(6, "");
            this.imageList1.Images.SetKeyName(7, "");
            this.imageList1.Images.SetKeyName(8, "");
            this.imageList1.Images.SetKeyName(9, "");
            this.imageList1.Images.SetKeyName(10, "");
            this.imageList1.Images.SetKeyName(11, "");
            this.imageList1.Images.SetKeyName(12, "");
            this.imageList1.Images.SetKeyName(13, "");
            this.imageList1.Images.SetKeyName(14, "");
            this.imageList1.Images.SetKeyName(15, "");
            this.imageList1.Images.SetKeyName(16, "");
            this.imageList1.Images.SetKeyName(17, "");
            this.imageList1.Images.SetKeyName(18, "");
            this.imageList1.Images.SetKeyName(19, "");
            this.imageList1.Images.SetKeyName(20, "");
            this.imageList1.Images.SetKeyName(21, "");
            this.imageList1.Images.SetKeyName(22, "");
            this.imageList1.Images.SetKeyName(23, "");
            this.imageList1.Images.SetKeyName(24, "");
            this.imageList1.Images.SetKeyName(25, "Filter2 grey.bmp");
            this.imageList1.Images.SetKeyName(26, "FormulaEvaluator grey.bmp");
            this.imageList1.Images.SetKeyName(27, "BoxPlot.ico");
            this.imageList1.Images.SetKeyName(28, "Pie.ico");
            this.imageList1.Images.SetKeyName(29, "Freq.ico");
            this.imageList1.Images.SetKeyName(30, "MoveDown.ico");
            this.imageList1.Images.SetKeyName(31, "MoveUp.ico");
            // 
            // tbExport
            // 
            this.tbExport.ImageIndex = 2;
            this.tbExport.Name = "tbExport";
            this.tbExport.ToolTipText = "Export Displayed Data to File..";
            // 
            // panel2
            // 
            this.panel2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.panel2.Controls.Add(this.vScrollBar);
            this.panel2.Controls.Add(this.vspacer);
            this.panel2.Location = new System.Drawing.Point(440, 28);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(16, 380);
            this.panel2.TabIndex = 6;
            // 
            // vspacer
            // 
            this.vspacer.BackColor = System.Drawing.Color.LightGray;
            this.vspacer.Dock = System.Windows.Forms.DockStyle.Top;
            this.vspacer.Location = new System.Drawing.Point(0, 0);
            this.vspacer.Name = "vspacer";
            this.vspacer.Size = new System.Drawing.Size(16, 56);
            this.vspacer.TabIndex = 7;
            // 
            // contextMenuMarkRow
            // 
            this.contextMenuMarkRow.Popup += new System.EventHandler(this.contextMenuMarkRow_Popup);
            // 
            // statusBarTable
            // 
            this.statusBarTable.Location = new System.Drawing.Point(0, 426);
            this.statusBarTable.Name = "statusBarTable";
            this.statusBarTable.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
            this.statusBarPanelRows,
            this.statusBarPanelDisplayed,
            this.statusBarPanelSelected,
            this.statusBarPanelProgress,
            this.statusBarPanelFilter});
            this.statusBarTable.ShowPanels = true;
            this.statusBarTable.Size = new System.Drawing.Size(456, 20);
            this.statusBarTable.SizingGrip = false;
            this.statusBarTable.TabIndex = 7;
            // 
            // statusBarPanelRows
            // 
            this.statusBarPanelRows.Name = "statusBarPanelRows";
            this.statusBarPanelRows.Text = "Rows";
            this.statusBarPanelRows.ToolTipText = "Number of rows in the Table";
            this.statusBarPanelRows.Width = 80;
            // 
            // statusBarPanelDisplayed
            // 
            this.statusBarPanelDisplayed.Name = "statusBarPanelDisplayed";
            this.statusBarPanelDisplayed.Text = "Displayed";
            this.statusBarPanelDisplayed.ToolTipText = "Number of Displayed Rows";
            this.statusBarPanelDisplayed.Width = 80;
            // 
            // statusBarPanelSelected
            // 
            this.statusBarPanelSelected.Name = "statusBarPanelSelected";
            this.statusBarPanelSelected.Text = "Selected";
            this.statusBarPanelSelected.ToolTipText = "Number of Selected Rows";
            this.statusBarPanelSelected.Width = 80;
            // 
            // statusBarPanelProgress
            // 
            this.statusBarPanelProgress.MinWidth = 0;
            this.statusBarPanelProgress.Name = "statusBarPanelProgress";
            this.statusBarPanelProgress.ToolTipText = "Progress";
            this.statusBarPanelProgress.Width = 0;
            // 
            // statusBarPanelFilter
            // 
            this.statusBarPanelFilter.Name = "statusBarPanelFilter";
            this.statusBarPanelFilter.Text = "Filter";
            this.statusBarPanelFilter.ToolTipText = "Current Filter";
            this.statusBarPanelFilter.Width = 500;
            // 
            // contextMenu2
            // 
            this.contextMenu2.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemFilterSelected});
            // 
            // menuItemFilterSelected
            // 
            this.menuItemFilterSelected.Index = 0;
            this.menuItemFilterSelected.Text = "Show Only Selected Rows";
            this.menuItemFilterSelected.Click += new System.EventHandler(this.filterSelectedMenu_Click);
            // 
            // TablePanel
            // 
            this.TablePanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.TablePanel.ContextMenu = this.contextMenu1;
            this.TablePanel.Location = new System.Drawing.Point(0, 28);
            this.TablePanel.Name = "TablePanel";
            this.TablePanel.Size = new System.Drawing.Size(440, 380);
            this.TablePanel.TabIndex = 4;
            this.TablePanel.Paint += new System.Windows.Forms.PaintEventHandler(this.TablePanel_Paint);
            this.TablePanel.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TableControl_KeyDown);
            this.TablePanel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.TablePanel_MouseDown);
            this.TablePanel.MouseLeave += new System.EventHandler(this.TablePanel_MouseLeave);
            this.TablePanel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.TablePanel_MouseMove);
            this.TablePanel.MouseUp += new System.Windows.Forms.MouseEventHandler(this.TablePanel_MouseUp);
            this.TablePanel.Resize += new System.EventHandler(this.TablePanel_Resize);
            // 
            // TableControl
            // 
            this.Controls.Add(this.statusBarTable);
            this.Controls.Add(this.TablePanel);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.toolBar1);
            this.Font = new System.Drawing.Font("Tahoma", 9.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "TableControl";
            this.Size = new System.Drawing.Size(456, 446);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TableControl_KeyDown);
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanelRows)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanelDisplayed)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanelSelected)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanelProgress)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanelFilter)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion Component Designer generated code
        #endregion

        #region TableControl Properties
        /// <summary>
        /// Setting the table rebuilds identity row and column orders, which discards any sort,
        /// filter and column layout, then refreshes scrollbars, toolbar state and the display. The
        /// value must be non-null, because the refresh dereferences it at once.
        /// </summary>
        public ITable ITable
        {
            get
            {
                return _ITable;
            }
            set
            {
                _ITable = value;
                refreshOnITableChange();
            }
        }

        /// <summary>
        /// Bumps the table's VersionUpdateCounter, then runs the rest on the UI thread. Row and
        /// column orders are reset to 0..n-1 before the scrollbars are sized from them.
        /// </summary>
        private void refreshOnITableChange()
        {
            ITable.VersionUpdateCounter++;
            if (InvokeRequired)
            {
                Invoke(new FormProgressWithThread.Updater(refreshOnITableChange));
                return;
            }
            InitializeDisplayColOrder();
            InitializeDisplayRowOrder();
            AdjustScrollbars();
            handleEnables();
            Invalidate(true);
        }
        
        /// <summary>
        /// Gates the row-marking context menu; MarkColorsChanged turns it on.
        /// </summary>
        public bool EnableMarking
        {
            get
            {
                return _enableMarking;
            }
            set
            {
                _enableMarking = value;
            }
        }

        /// <summary>
        /// Setting the color also replaces the brush kept alongside it.
        /// </summary>
        public Color HighlightedColumnColor
        {
            get
            {
                return _highlightColColor;
            }
            set
            {
                _highlightColColor = value;
                _highlightColBrush = new SolidBrush(_highlightColColor);
            }
        }

        /// <summary>
        /// Hides Control.Focused so that focus on the inner panel also counts as focus on the
        /// control.
        /// </summary>
        public new bool Focused
        {
            get
            {
                return base.Focused || TablePanel.Focused;
            }
        }

        /// <summary>
        /// Lists selected table rows in ascending order in two passes: count, then fill. The flag
        /// array is resized first if the table row count changed. For example, flags {F,T,F,T} give
        /// {1,3}.
        /// </summary>
        public int[] SelectedRows
        {
            get
            {
                int numSelected = 0;
                if (_rowSelected.Length != _ITable.NumRows)
                {
                    AdjustRowSelected();
                }
                for (int i = 0; i < _rowSelected.Length; i++)
                {
                    if (_rowSelected[i])
                    {
                        numSelected++;
                    }
                }
                int[] selectedRows = new int[numSelected];
                numSelected = 0;
                for (int i = 0; i < _rowSelected.Length; i++)
                {
                    if (_rowSelected[i])
                    {
                        selectedRows[numSelected++] = i;
                    }
                }
                return selectedRows;
            }
        }

        /// <summary>
        /// Returns the live array, not a copy. Sorts and filters here assign a new array rather
        /// than changing this one in place.
        /// </summary>
        public int[] DisplayRowOrder
        {
            get
            {
                return _displayRowOrder;
            }
        }

        public int[] DefaultDisplayColumnOrder
        {
            get
            {
                return _defaultOrder;
            }
            set
            {
                _defaultOrder = value;
            }
        }

        /// <summary>
        /// Assigns the order without checking it against the table. Every index must be a valid
        /// column and have an entry in DisplaySubColumnOrder, since width and drawing code index by
        /// it. The setter raises the dirty event and resizes the scrollbars.
        /// </summary>
        public int[] DisplayColumnOrder
        {
            get
            {
                return _displayColOrder;
            }
            set
            {
                _displayColOrder = value;
                DoDirty();
                AdjustScrollbars();
                Redraw();
            }
        }

        /// <summary>
        /// Each inner list must belong to the column at the same index. Indices past a column's
        /// sub-column count are skipped by width and header drawing.
        /// </summary>
        public List<List<int>> DisplaySubColumnOrder
        {
            get
            {
                return _displaySubColOrder;
            }
            set
            {
                _displaySubColOrder = value;
                DoDirty();
                AdjustScrollbars();
            }
        }

        /// <summary>
        /// Height of the whole header area in pixels, including the parent band. The vertical
        /// scroll page is the panel height minus this value.
        /// </summary>
        public int HeaderHeight
        {
            get
            {
                return _headerHeight;
            }
            set
            {
                _headerHeight = value;
                DoDirty();
                AdjustScrollbars();
            }
        }

        /// <summary>
        /// Height of the top band that holds parent-column headers; sub-column and plain headers
        /// fill the rest of the area down to HeaderHeight.
        /// </summary>
        public int ParentHeaderHeight
        {
            get
            {
                return _parentColHeaderHeight;
            }
            set
            {
                _parentColHeaderHeight = value;
                DoDirty();
                AdjustScrollbars();
            }
        }

        /// <summary>
        /// Changing the row height does not recompute the vertical scroll range; that happens on
        /// the next AdjustScrollbars.
        /// </summary>
        public int RowHeight
        {
            get
            {
                return _rowHeight;
            }
            set
            {
                _rowHeight = value;
                DoDirty();
            }
        }

        /// <summary>
        /// Gives the same result as SelectedRows, ascending table row indices. It loops to
        /// ITable.NumRows after the flag array has been brought to that length.
        /// </summary>
        public int[] SelectedRowIndices
        {
            get
            {
                if (_rowSelected.Length != _ITable.NumRows)
                {
                    AdjustRowSelected();
                }
                int numSelected = 0;
                for (int i = 0; i < _ITable.NumRows; i++)
                {
                    if (_rowSelected[i])
                    {
                        numSelected++;
                    }
                }
                int[] selectedRows = new int[numSelected];
                numSelected = 0;
                for (int i = 0; i < _ITable.NumRows; i++)
                {
                    if (_rowSelected[i])
                    {
                        selectedRows[numSelected++] = i;
                    }
                }
                return selectedRows;
            }
        }

        /// <summary>
        /// Count of rows currently shown after filtering.
        /// </summary>
        public int NumDisplayRows
        {
            get
            {
                return _displayRowOrder.Length;
            }
        }

        /// <summary>
        /// Table row of the last single selection, or -1.
        /// </summary>
        public int SelectedRow
        {
            get
            {
                return SelectedRowIndex;
            }
        }

        /// <summary>
        /// Drops cached cell text here and in the table. This is needed after any change to cell
        /// values or date formats, because painting otherwise reuses the stale strings.
        /// </summary>
        public void ClearHash()
        {
            _hashtable.Clear();
            if (_ITable != null)
            {
                _ITable.ClearHash();
            }
        }

        /// <summary>
        /// The cache is emptied once it holds more than 10000 entries, which bounds its memory.
        /// Callers check ContainsKey first, because Hashtable.Add throws on a key that is already
        /// present.
        /// </summary>
        protected void addToHash(string key, string val)
        {
            if (_hashtable.Count > 10000)
            {
                ClearHash();
            }
            _hashtable.Add(key, val);
        }
        #endregion

        #region service methods
        /// <summary>
        /// Repaints from scratch on the UI thread: clears the text cache, resizes the scrollbars
        /// and invalidates all child controls.
        /// </summary>
        public void Redraw()
        {
            if (InvokeRequired)
            {
                Invoke(new FormProgressWithThread.Updater(Redraw));
                return;
            }
            ClearHash();
            AdjustScrollbars();
            Invalidate(true);
        }

        /// <summary>
        /// Scrolls so the anchor display row is in view, where a row sits at y = position *
        /// RowHeight in scroll units. A row above the view becomes the top row. A row within two
        /// rows of the bottom moves the view so the row sits about six rows above the bottom.
        /// Example: RowHeight 25, HeaderHeight 60, panel 380, control height 446, position 20,
        /// scroll 0. Then y = 500 exceeds 320 - 50, so the new value is 500 - 386 + 150 + 2 = 266,
        /// clamped to [0, Maximum - LargeChange].
        /// </summary>
        public void ensureVisible()
        {
            if (InvokeRequired)
            {
                Invoke(new FormProgressWithThread.Updater(ensureVisible));
                return;
            }
            if (_lastSelectedDisplayRow == -1)
            {
                return;
            }
            int curViewTop = vScrollBar.Value;
            int curViewBottom = curViewTop + (TablePanel.Height - HeaderHeight);
            int rowToCheck = _lastSelectedDisplayRow * RowHeight;
            if (rowToCheck < curViewTop)
            {
                // Clamp to Maximum - LargeChange, the largest value the scrollbar reaches through
                // user interaction, and never below 0.
                if (rowToCheck > vScrollBar.Maximum - vScrollBar.LargeChange)
                {
                    rowToCheck = vScrollBar.Maximum - vScrollBar.LargeChange;
                }
                if (rowToCheck < 0)
                {
                    rowToCheck = 0;
                }
                vScrollBar.Value = rowToCheck;
            }
            else if (rowToCheck > curViewBottom - 2 * RowHeight)
            {
                rowToCheck = rowToCheck - (this.Height - HeaderHeight) + RowHeight * 6 + 2;
                if (rowToCheck > vScrollBar.Maximum - vScrollBar.LargeChange)
                {
                    rowToCheck = vScrollBar.Maximum - vScrollBar.LargeChange;
                }
                if (rowToCheck < 0)
                {
                    rowToCheck = 0;
                }
                vScrollBar.Value = rowToCheck;
            }
        }

        /// <summary>
        /// Recomputes both scroll ranges and the status bar counts on the UI thread. It is called
        /// after any change to the row count, column widths or header heights.
        /// </summary>
        public void AdjustScrollbars()
        {
            if (InvokeRequired)
            {
                Invoke(new FormProgressWithThread.Updater(AdjustScrollbars));
                return;
            }
            AdjustHScrollBar();
            AdjustVScrollBar();
            updateStatusBar();
        }

        /// <summary>
        /// Clears every selection flag and the single-selection index. Internal callers pass false
        /// when they set a new selection straight afterwards, so listeners hear only the final
        /// state.
        /// </summary>
        public void ClearSelected(bool callEvents)
        {
            if (InvokeRequired)
            {
                Invoke(new ClearDelegate(ClearSelected), new object[] { callEvents });
                return;
            }

            if (_rowSelected.Length != _ITable.NumRows)
            {
                AdjustRowSelected();
            }
            int n = _rowSelected.Length;

            for (int i = 0; i < n; i++)
            {
                _rowSelected[i] = false;
            }
            _selectedRowIndex = -1;
            if (callEvents)
            {
                selectionChanged();
            }
            updateStatusBar();
        }

        /// <summary>
        /// Rows beyond the flag array count as unselected.
        /// </summary>
        public bool IsSelected(int rowindex)
        {
            if (rowindex >= _rowSelected.Length)
            {
                return false;
            }
            return _rowSelected[rowindex];
        }

        /// <summary>
        /// Counts set flags, including those of rows hidden by a filter.
        /// </summary>
        public int NumberSelected
        {
            get
            {
                int retval = 0;
                for (int i = 0; i < _rowSelected.Length; i++)
                {
                    if (_rowSelected[i])
                    {
                        retval++;
                    }
                }
                return retval;
            }
        }

        /// <summary>
        /// Selects a row while keeping other rows selected.
        /// </summary>
        public void SelectRow(int rowIndex)
        {
            SelectRow(rowIndex, true);
        }

        /// <summary>
        /// Sets one row's flag without clearing the others, and records that row as current even
        /// when val is false. Out-of-range indices are ignored. Raises the selection events and
        /// updates the status bar.
        /// </summary>
        public void SelectRow(int rowindex, bool val)
        {
            if (_rowSelected.Length != ITable.NumRows)
            {
                AdjustRowSelected();
            }
            if (rowindex < 0)
            {
                return;
            }
            if (rowindex >= _rowSelected.Length)
            {
                return;
            }
            _rowSelected[rowindex] = val;
            _selectedRowIndex = rowindex;
            SelectedRowShowing = true;
            selectionChanged();
            updateStatusBar();
        }

        /// <summary>
        /// Replaces both scrollbars with new instances in their panels, copying range and position
        /// and rewiring the scroll and key handlers. Maximum and Minimum are restored before Value,
        /// because Value must lie within the range. Exceptions in each part are discarded, and the
        /// ranges are then recomputed from the current table.
        /// </summary>
        public void ReAddScrollbars()
        {
            try
            {
                if (InvokeRequired)
                {
                    Invoke(new FormProgressWithThread.Updater(ReAddScrollbars));
                    return;
                }
                int val = vScrollBar.Value;
                int min = vScrollBar.Minimum;
                int max = vScrollBar.Maximum;
                panel2.Controls.Remove(vScrollBar);
                vScrollBar.Dispose();
                vScrollBar = new System.Windows.Forms.VScrollBar();
                vScrollBar.Dock = DockStyle.Right;
                vScrollBar.Location = new System.Drawing.Point(401, 0);
                vScrollBar.Name = "vScrollBar";
                vScrollBar.Size = new System.Drawing.Size(17, 562);
                vScrollBar.TabIndex = 1;
                vScrollBar.KeyDown += new KeyEventHandler(this.TableControl_KeyDown);
                vScrollBar.Scroll += new ScrollEventHandler(vScrollBar_Scroll);
                panel2.Controls.Add(vScrollBar);
                vScrollBar.BringToFront();
                vScrollBar.Maximum = max;
                vScrollBar.Minimum = min;
                vScrollBar.Value = val;
            }
            catch { }
            try
            {
                int val = hScrollBar.Value;
                int min = hScrollBar.Minimum;
                int max = hScrollBar.Maximum;
                panel1.Controls.Remove(hScrollBar);
                hScrollBar.Dispose();
                hScrollBar = new System.Windows.Forms.HScrollBar();
                hScrollBar.Dock = DockStyle.Bottom;
                hScrollBar.Location = new System.Drawing.Point(0, 0);
                hScrollBar.Name = "hScrollBar";
                hScrollBar.Size = new System.Drawing.Size(384, 17);
                hScrollBar.TabIndex = 1;
                hScrollBar.Scroll += new ScrollEventHandler(hScrollBar_Scroll);
                panel1.Controls.Add(hScrollBar);
                hScrollBar.BringToFront();
                hScrollBar.Maximum = max;
                hScrollBar.Minimum = min;
                hScrollBar.Value = val;
            }
            catch { }
            AdjustHScrollBar();
            AdjustVScrollBar();
        }
        #endregion

        #region private/protected methods
        /// <summary>
        /// Sets the horizontal range to the total column width and the page size to the panel
        /// width, so scroll values are content x offsets in pixels. Example: columns of 100, 150
        /// and 200 px with a 300 px panel give Maximum 450 and LargeChange 300. Exceptions are
        /// discarded.
        /// </summary>
        private void AdjustHScrollBar()
        {
            try
            {
                calculateTableWidth();
                hScrollBar.Minimum = 0;
                hScrollBar.Maximum = _tableWidth;
                // With the spacer at zero width, DrawTableData skips its divider line.
                spacer.Width = 0;
                // The page size is the panel width, with a floor of 10 px.
                int pixelBuffer = TablePanel.Width;
                if (pixelBuffer < 10)
                {
                    pixelBuffer = 10;
                }
                hScrollBar.LargeChange = pixelBuffer;
                hScrollBar.SmallChange = 10;
            }
            catch { }
        }

        /// <summary>
        /// Scroll units are pixels of data height: Maximum is the number of displayed rows times
        /// RowHeight, and the page is the data area's height. Example: 100 rows of 25 px and a 380
        /// px panel with a 60 px header give Maximum 2500 and LargeChange 320. Returns early while
        /// the panel is too small, since LargeChange would be zero or negative.
        /// </summary>
        private void AdjustVScrollBar()
        {
            if (_ITable == null)
            {
                return;
            }
            int maxValue = NumDisplayRows * RowHeight;
            if (TablePanel.Height <= 5 || TablePanel.Width <= 5)
            {
                return;
            }
            if (TablePanel.Height <= HeaderHeight)
            {
                return;
            }
            vScrollBar.Minimum = 0;
            vScrollBar.Maximum = maxValue;
            vScrollBar.LargeChange = TablePanel.Height - HeaderHeight;
            vScrollBar.SmallChange = RowHeight;
            // Keeps the vertical scrollbar starting level with the first data row.
            vspacer.Height = HeaderHeight;
        }
        #endregion

        #region TableEvent methods
        /// <summary>
        /// Setting this raises SelectedRowIndexChangedEvent and SelectionEvent and refreshes the
        /// status bar.
        /// </summary>
        protected int SelectedRowIndex
        {
            get
            {
                return _selectedRowIndex;
            }
            set
            {
                _selectedRowIndex = value;
                selectionChanged();
                updateStatusBar();
            }
        }

        /// <summary>
        /// Raised with the table row of the new single selection, or -1.
        /// </summary>
        public delegate void SelectedRowIndexChangedHandler(int newRowIndex);
        public event SelectedRowIndexChangedHandler SelectedRowIndexChangedEvent;

        /// <summary>
        /// Raised on a header click with the clicked column's ColIndex and SubColIndex.
        /// </summary>
        public delegate void SelectedColChangedHandler(int parentColIndex, int subColIndex);
        public event SelectedColChangedHandler SelectedColChangedEvent;
        #endregion

        #region sorting
        /// <summary>
        /// Sorts the displayed rows by one column, letting the sorter check for an existing order
        /// first.
        /// </summary>
        protected void SortByColumn(IColumn col, bool bSortDown)
        {
            SortByColumn(col, bSortDown, true);
        }

        /// <summary>
        /// Reorders only the displayed rows by the column's values, so any filter stays in effect.
        /// Every column's sort flag is cleared first, so only this column shows an arrow. Values
        /// are read through _displayRowOrder and sorted together with sortIndices, which then maps
        /// back: tempRowOrder[i] = _displayRowOrder[sortIndices[i]]. DoDirty runs even when col is
        /// null.
        /// </summary>
        public void SortByColumn(IColumn col, bool bSortDown, bool checkPreSort)
        {
            DoDirty();
            if (col == null)
            {
                return;
            }

            // initialize all columns to have no sorting
            foreach (IColumn c in _ITable.AllColumns)
            {
                c.SortedType = SortedType.NONE;
            }

            Cursor = Cursors.WaitCursor;

            int numRows = NumDisplayRows;
            int[] tempRowOrder = new int[numRows];
            int[] sortIndices = new int[numRows];
            for (int i = 0; i < sortIndices.Length; i++)
            {
                sortIndices[i] = i;
            }
            // A STRING column named CHR, in any case, sorts numerically. Parsed integers keep
            // their value; M, X, Y and XY become 500, 1000, 2000 and 3000; anything else becomes
            // 5000. So values such as 7 or 12 sort before M, and unparseable text sorts last when
            // ascending.
            if (col.Type == TableColumnType.STRING && col.Name.ToUpper() == "CHR")
            {
                int[] intArray = new int[numRows];
                for (int i = 0; i < intArray.Length; i++)
                {
                    // Values are read for display position i, so intArray[i] lines up with
                    // sortIndices[i].
                    string s = (string)_ITable.GetDataByCol(_displayRowOrder[i], col.ColIndex, col.SubColIndex);
                    if (s == "M")
                    {
                        intArray[i] = 500;
                    }
                    else if (s == "X")
                    {
                        intArray[i] = 1000;
                    }
                    else if (s == "Y")
                    {
                        intArray[i] = 2000;
                    }
                    else if (s == "XY")
                    {
                        intArray[i] = 3000;
                    }
                    else
                    {
                        try
                        {
                            intArray[i] = Int32.Parse(s);
                        }
                        catch
                        {
                            intArray[i] = 5000;
                        }
                    }
                }
                if (bSortDown)
                {
                    Sorting.SortIntsDown(intArray, sortIndices, checkPreSort);
                }
                else
                {
                    Sorting.SortInts(intArray, sortIndices, checkPreSort);
                }
                // sortIndices now lists display positions in sorted order; map them back to table
                // rows.
                for (int i = 0; i < sortIndices.Length; i++)
                {
                    tempRowOrder[i] = _displayRowOrder[sortIndices[i]];
                }
            }
            else
            {
                switch (col.Type)
                {
                    case TableColumnType.INT:
                        {
                            int[] intArray = new int[numRows];
                            for (int i = 0; i < intArray.Length; i++)
                            {
                                // Null cells come back as Int32.MinValue and so sort first in
                                // ascending order.
                                intArray[i] = GetIntDataByCol(_displayRowOrder[i], col.ColIndex, col.SubColIndex);
                            }
                            if (bSortDown)
                            {
                                Sorting.SortIntsDown(intArray, sortIndices, checkPreSort);
                            }
                            else
                            {
                                Sorting.SortInts(intArray, sortIndices, checkPreSort);
                            }
                            for (int i = 0; i < sortIndices.Length; i++)
                            {
                                tempRowOrder[i] = _displayRowOrder[sortIndices[i]];
                            }
                        }
                        break;
                    case TableColumnType.FLOAT:
                        {
                            float[] floatArray = new float[numRows];
                            for (int i = 0; i < floatArray.Length; i++)
                            {
                                floatArray[i] = GetFloatDataByCol(_displayRowOrder[i], col.ColIndex, col.SubColIndex);
                            }
                            if (bSortDown)
                            {
                                Sorting.SortFloatsDown(floatArray, sortIndices, checkPreSort);
                            }
                            else
                            {
                                Sorting.SortFloats(floatArray, sortIndices, checkPreSort);
                            }
                            for (int i = 0; i < sortIndices.Length; i++)
                            {
                                tempRowOrder[i] = _displayRowOrder[sortIndices[i]];
                            }
                        }
                        break;
                    case TableColumnType.DATE:
                        {
                            int[] intArray = new int[numRows];
                            for (int i = 0; i < intArray.Length; i++)
                            {
                                // Dates become sortable integers through GetDateDataAsIntByCol; a
                                // null date becomes 0.
                                intArray[i] = GetDateDataAsIntByCol(_displayRowOrder[i], col.ColIndex,
                                    col.SubColIndex);
                            }
                            if (bSortDown)
                            {
                                Sorting.SortIntsDown(intArray, sortIndices, checkPreSort);
                            }
                            else
                            {
                                Sorting.SortInts(intArray, sortIndices, checkPreSort);
                            }
                            for (int i = 0; i < sortIndices.Length; i++)
                            {
                                tempRowOrder[i] = _displayRowOrder[sortIndices[i]];
                            }
                        }
                        break;
                    case TableColumnType.STRING:
                        {
                            // Each string gets "~" and a nine-digit sequence number appended, so
                            // equal strings keep their current display order. Ascending sorts use
                            // position i; descending sorts use numRows - i, so the earlier row
                            // still comes first among ties. Example: two "b" rows at positions 0
                            // and 1 of 3 become "b~000000003" and "b~000000002" when sorting
                            // descending.
                            List<string> list = new List<string>(numRows);
                            string alphaNumStr = "";
                            for (int i = 0; i < numRows; i++)
                            {
                                int j = i;
                                if (bSortDown)
                                {
                                    j = numRows - i;
                                }
                                alphaNumStr =
                                    string.Format("{0}~{1:D9}", GetStringDataByCol(_displayRowOrder[i], col.ColIndex,
                                                     col.SubColIndex), j);
                                list.Add(alphaNumStr);
                            }
                            string[] stringArray = list.ToArray();
                            if (bSortDown)
                            {
                                Sorting.SortStringsDown(stringArray, sortIndices, checkPreSort);
                            }
                            else
                            {
                                Sorting.SortStrings(stringArray, sortIndices, checkPreSort);
                            }
                            for (int i = 0; i < sortIndices.Length; i++)
                            {
                                tempRowOrder[i] = _displayRowOrder[sortIndices[i]];
                            }
                        }
                        break;
                }
            }
            _displayRowOrder = tempRowOrder;
            rowOrderChanged();
            // _selectedRowIndex is a table row; find its new display position so keyboard moves
            // continue from it.
            for (int i = 0; i < _displayRowOrder.Length; i++)
            {
                if (_displayRowOrder[i] == _selectedRowIndex)
                {
                    _lastSelectedDisplayRow = i;
                    break;
                }
            }
            if (bSortDown)
            {
                col.SortedType = SortedType.DESCENDING;
            }
            else
            {
                col.SortedType = SortedType.ASCENDING;
            }
            Cursor = Cursors.Default;
            Invalidate(true);
        }
        #endregion

        #region getting info about data visible on panel
        /// <summary>
        /// Converts a panel y to a display position by subtracting the header, adding the vertical
        /// scroll and dividing by RowHeight. Example: y 110, header 60, scroll 50 and RowHeight 25
        /// give 100 / 25 = 4. Results outside 0..NumDisplayRows-1 become -1.
        /// </summary>
        public int PtInWhichRow(int mousey)
        {
            mousey -= HeaderHeight;
            mousey += vScrollBar.Value;
            int row = mousey / RowHeight;
            if (row < 0 || row >= NumDisplayRows)
            {
                return -1;
            }
            return row;
        }

        // if not found, returns null
        protected IColumn GetColumnInOrder(int mousex, int mousey, int[] order, out int dx)
        {
            // Walks the columns in the given order, accumulating left edges in dx in content
            // coordinates. Below the parent-header band, a parent column is split into its
            // sub-columns in their display order; above that band, and for plain columns, the
            // whole width matches. Both boundaries are inclusive, so a pixel on a shared edge goes
            // to the left column.
            dx = 0;
            int[] colWidthsInOrder = new int[order.Length];
            for (int i = 0; i < order.Length; i++)
            {
                int colIndex = order[i];
                IColumn col = _ITable.GetColumn(colIndex);
                colWidthsInOrder[i] = dx;
                // figure out what the parent header covers and pull out the correct sub-column
                if (col.HasSubColumns && mousey > _parentColHeaderHeight)
                {
                    for (int j = 0; j < col.SubColumns.Length; j++)
                    {
                        IColumn subCol = col.SubColumns[DisplaySubColumnOrder[colIndex][j]];
                        int width = subCol.DisplayWidth;
                        if (mousex >= dx && mousex <= dx + width)
                        {
                            return subCol;
                        }
                        dx += width;
                    }
                }
                else
                {
                    int width = getColumnDisplayWidth(col.ColIndex);
                    if (mousex >= dx && mousex <= dx + width)
                    {
                        return col;
                    }
                    dx += width;
                }
            }

            return null;
        }
        // if not found, returns null
        public IColumn PtInWhichColumn(int mousex, int mousey)
        {
            // Converts panel x to content x before the lookup; mousey decides between a parent
            // column and one of its sub-columns.
            mousex += hScrollBar.Value;
            int dx;
            IColumn result = GetColumnInOrder(mousex, mousey, _displayColOrder, out dx);
            return result;
        }

        /// <summary>
        /// Finds a drop target within a parent, where dx is relative to the parent's left edge. A
        /// point in a sub-column's left half returns that sub-column; a point in its right half
        /// returns the next one, with relx at that next one's left edge. Past the last sub-column,
        /// a new empty placeholder column is returned. A negative dx returns the first sub-column.
        /// </summary>
        protected IColumn PtInWhichSubColumnCentered(IColumn parentCol, int dx, out int relx)
        {
            relx = 0;
            if (dx < 0)
            {
                return parentCol.SubColumns[_displaySubColOrder[parentCol.ColIndex][0]];
            }
            for (int i = 0; i < parentCol.SubColumns.Length; i++)
            {
                int idx = _displaySubColOrder[parentCol.ColIndex][i];
                IColumn subCol = parentCol.SubColumns[idx];
                int width = subCol.DisplayWidth;
                if (dx >= relx && dx <= relx + width / 2)
                {
                    return subCol;
                }
                else if (dx >= relx + width / 2 && dx <= relx + width)
                {
                    relx += width;
                    if (i == parentCol.SubColumns.Length - 1)
                    {
                        return new IColumn("", TableColumnType.STRING, 0, -1);
                    }
                    return parentCol.SubColumns[_displaySubColOrder[parentCol.ColIndex][i + 1]];
                }
                relx += width;
            }
            return new IColumn("", TableColumnType.STRING, 0, -1);
        }

        /// <summary>
        /// Applies the same drop-target rule to top-level columns. mousex is converted to content
        /// x, and x receives the left edge of the returned column in content coordinates. Example:
        /// widths 100 and 80 at content x 60; 60 is past 50, the first column's midpoint, so the
        /// second column is returned with x = 100. Negative input returns the first column.
        /// </summary>
        protected IColumn PtInWhichColumnCentered(int mousex, out int x)
        {
            x = 0;
            if (mousex < 0)
            {
                return _ITable.GetColumn(_displayColOrder[0]);
            }
            mousex += hScrollBar.Value;

            for (int i = 0; i < _displayColOrder.Length; i++)
            {
                int idx = _displayColOrder[i];
                IColumn col = _ITable.GetColumn(idx);
                int width = getColumnDisplayWidth(col.ColIndex);
                if (mousex >= x && mousex <= x + width / 2)
                {
                    return col;
                }
                else if (mousex >= x + width / 2 && mousex <= x + width)
                {
                    x += width;
                    if (i == _displayColOrder.Length - 1)
                    {
                        return new IColumn("", TableColumnType.STRING, 0, -1);
                    }
                    return _ITable.GetColumn(_displayColOrder[i + 1]);
                }
                x += width;
            }
            return new IColumn("", TableColumnType.STRING, 0, -1);
        }
        #endregion

        #region getting info about full table
        /// <summary>
        /// Sums the widths of the displayed columns; a parent column counts the widths of its
        /// listed sub-columns.
        /// </summary>
        protected void calculateTableWidth()
        {
            _tableWidth = 0;
            validateColOrderArrays();
            foreach (int idx in _displayColOrder)
            {
                _tableWidth += getColumnDisplayWidth(idx);
            }
        }

        /// <summary>
        /// Resets the display order to every table row in table order, which removes any sort or
        /// filter from the view.
        /// </summary>
        public void InitializeDisplayRowOrder()
        {
            if (_ITable == null)
            {
                return;
            }
            _displayRowOrder = new int[_ITable.NumRows];
            for (int i = 0; i < _ITable.NumRows; i++)
            {
                _displayRowOrder[i] = i;
            }
        }

        /// <summary>
        /// Resets the column order to 0..NumCols-1 and rebuilds each sub-column list as 0..n-1.
        /// Exactly one list is added per column, so the lists stay index-aligned with the columns.
        /// </summary>
        public void InitializeDisplayColOrder()
        {
            if (_ITable == null)
            {
                return;
            }

            _displayColOrder = new int[_ITable.NumCols];
            // initialize the sub column order lists (empty when there are no sub columns)
            _displaySubColOrder.Clear();

            for (int i = 0; i < _ITable.NumCols; i++)
            {
                _displayColOrder[i] = i;
                _displaySubColOrder.Add(new List<int>());
                if (_ITable.GetColumn(i).HasSubColumns)
                {
                    for (int j = 0; j < _ITable.GetColumn(i).SubColumns.Length; j++)
                    {
                        _displaySubColOrder[i].Add(j);
                    }
                }
            }
        }

        /// <summary>
        /// Resizes the selection flags to the table's row count, keeping the flags of rows that
        /// still exist; new rows start unselected. The italic flags are replaced with a fresh
        /// all-false array rather than carried over.
        /// </summary>
        protected void AdjustRowSelected()
        {
            bool[] tempArr = _rowSelected;

            _rowSelected = new bool[_ITable.NumRows];
            _rowItalicized = new bool[_ITable.NumRows];
            int end = tempArr.Length;
            if (_ITable.NumRows < end)
            {
                end = _ITable.NumRows;
            }
            for (int i = 0; i < end; i++)
            {
                _rowSelected[i] = tempArr[i];
            }
            for (int i = tempArr.Length; i < _ITable.NumRows && i < _rowSelected.Length; i++)
            {
                _rowSelected[i] = false;
            }

            updateStatusBar();
        }

        /// <summary>
        /// Paints the cells of one top-level column for display positions minRowVisible to
        /// maxRowVisible. x and top are content coordinates, and the scroll offsets are subtracted
        /// for each cell. A parent column is painted one sub-column at a time, advancing x by each
        /// sub-column's width.
        /// </summary>
        protected void drawAllRowsForColumn(Graphics g, int colIndex, int x, int top, int minRowVisible, int maxRowVisible)
        {
            StringFormat drawformat = new StringFormat(StringFormatFlags.NoWrap);
            drawformat.Alignment = StringAlignment.Near;
            drawformat.LineAlignment = StringAlignment.Center;
            drawformat.Trimming = StringTrimming.EllipsisCharacter;

            IColumn col1 = _ITable.GetColumn(colIndex);
            if (col1 == null)
            {
                return;
            }
            int numSubCols = 1;
            if (col1.HasSubColumns)
            {
                numSubCols = col1.SubColumns.Length;
            }
            System.Drawing.Font fontToUse = Font;
            System.Drawing.Font fontToUseItalic = new System.Drawing.Font(Font.FontFamily, Font.Size, FontStyle.Italic);
            System.Drawing.Font fontToUseHotLink = new System.Drawing.Font(Font.FontFamily, Font.Size, FontStyle.Underline);

            for (int jCol = 0; jCol < numSubCols; jCol++)
            {
                IColumn col = null;
                // col stays null for plain columns; the colour checks then use col1 alone.
                if (col1.HasSubColumns && _displaySubColOrder[col1.ColIndex][jCol] < col1.SubColumns.Length)
                {
                    col = col1.SubColumns[_displaySubColOrder[col1.ColIndex][jCol]];
                }
                int yValue = top;
                for (int i = minRowVisible; i <= maxRowVisible; i++)
                {
                    if (i >= NumDisplayRows)
                    {
                        break;
                    }
                    int width = getColumnDisplayWidth(col1.ColIndex);
                    Rectangle r = new Rectangle(x - hScrollBar.Value, yValue - vScrollBar.Value + HeaderHeight, width, RowHeight);
                    int actualRow = _displayRowOrder[i];
                    Color c = Color.White;
                    Color fontColor = Color.Black;
                    // Background priority: a marked, unselected row uses its mark colour; a
                    // selected row is dark blue, with text in its mark colour or white. Otherwise
                    // a link column gets blue text, a selected column gets the highlight colour,
                    // and a row flagged invalid is red with white text.
                    if (TheMarkings.GetMarkedRow(actualRow) != null && !_rowSelected[actualRow])
                    {
                        c = TheMarkings.GetMarkedRow(actualRow).MarkColor;
                    }
                    else
                    {
                        if (_rowSelected.Length > actualRow && _rowSelected[actualRow])
                        {
                            c = Color.DarkBlue;
                            if (TheMarkings.GetMarkedRow(actualRow) != null)
                            {
                                fontColor = TheMarkings.GetMarkedRow(actualRow).MarkColor;
                            }
                            else
                            {
                                fontColor = Color.White;
                            }

                        }
                        else
                        {
                            if (col1.IsLink)
                            {
                                c = System.Drawing.Color.White;
                                fontColor = Color.Blue;
                            }
                            else
                            {
                                if (col1.Selected || (col != null && col.Selected))
                                {
                                    c = _highlightColColor;
                                    fontColor = Color.Black;
                                }
                                else
                                {
                                    if (col1.IsRowInvalid(actualRow) || (col != null && col.IsRowInvalid(actualRow)))
                                    {
                                        c = Color.Red;
                                        fontColor = Color.White;
                                    }
                                }
                            }
                        }
                    }
                    // Text comes from the cache when present; otherwise it is fetched from the
                    // table and stored. The key includes the sub-column index so sub-columns of
                    // one row do not collide; row 4, column 2, sub 1 gives "4_2_1".
                    string s = "";
                    if (col1.HasSubColumns)
                    {
                        string hashkey = actualRow + "_" + colIndex + "_" + _displaySubColOrder[colIndex][jCol];
                        if (_hashtable.ContainsKey(hashkey))
                        {
                            s = (string)_hashtable[hashkey];
                        }
                        else
                        {
                            s = _ITable.GetDataStr(actualRow, colIndex, _displaySubColOrder[colIndex][jCol]);
                            addToHash(hashkey, s);
                        }
                    }
                    else
                    {
                        string hashkey = actualRow + "_" + colIndex;
                        if (_hashtable.ContainsKey(hashkey))
                        {
                            s = (string)_hashtable[hashkey];
                        }
                        else
                        {
                            s = _ITable.GetDataStr(actualRow, colIndex);
                            addToHash(hashkey, s);
                        }
                    }
                    using (Brush b = new SolidBrush(c))
                    {
                        g.FillRectangle(b, r);
                    }
                    g.DrawRectangle(Pens.LightGray, r);
                    // Links are drawn underlined in blue and italic rows in dark grey; every
                    // cell's text gets two leading spaces as padding.
                    if (col1.IsLink)
                    {
                        g.DrawString("  " + s, fontToUseHotLink,
                            Brushes.Blue, r, drawformat);
                    }
                    else if (_rowItalicized.Length > actualRow && _rowItalicized[actualRow])
                    {
                        g.DrawString("  " + s, fontToUseItalic,
                            Brushes.DarkGray, r, drawformat);
                    }
                    else
                    {
                        using (Brush b = new SolidBrush(fontColor))
                        {
                            g.DrawString("  " + s, fontToUse, b, r, drawformat);
                        }
                    }
                    yValue += _rowHeight;
                }
                if (col != null)
                {
                    x += col.DisplayWidth;
                }
            }
            fontToUseItalic.Dispose();
        }

        /// <summary>
        /// Rebuilds identity orders only when the column array is null; the sub-column lists are
        /// appended to without being cleared.
        /// </summary>
        private void validateColOrderArrays()
        {
            if (_ITable == null)
            {
                return;
            }
            if (_displayColOrder == null)
            {
                _displayColOrder = new int[_ITable.NumCols];
                for (int i = 0; i < _ITable.NumCols; i++)
                {
                    _displaySubColOrder.Add(new List<int>());
                    _displayColOrder[i] = i;
                    if (_ITable.GetColumn(i).HasSubColumns)
                    {
                        for (int j = 0; j < _ITable.GetColumn(i).SubColumns.Length; j++)
                        {
                            _displaySubColOrder[i].Add(j);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns a column's drawn width: a plain column's DisplayWidth, or for a parent the sum
        /// over its listed sub-columns, skipping indices past its sub-column count. A missing table
        /// or column yields 0.
        /// </summary>
        private int getColumnDisplayWidth(int colIndex)
        {
            if (_ITable == null)
            {
                return 0;
            }
            IColumn col = _ITable.GetColumn(colIndex);
            if (col == null)
            {
                return 0;
            }
            if (!col.HasSubColumns)
            {
                return col.DisplayWidth;
            }
            int re = 0;
            foreach (int i in _displaySubColOrder[col.ColIndex])
            {
                if (i < col.SubColumns.Length)
                {
                    re += col.SubColumns[i].DisplayWidth;
                }
            }
            return re;
        }

        /// <summary>
        /// Paints the whole panel in order: header background, visible cells, headers, then the
        /// floating header of a column being dragged. Only columns from the first to the last
        /// visible position are painted, but curX advances over every earlier column so painted
        /// columns land at their true content x. Exceptions while painting cells go to the console,
        /// and the headers are still drawn. The caller's clip region is restored at the end.
        /// </summary>
        protected void DrawTableData(Graphics g)
        {
            Region cliprgn = g.Clip;
            try
            {
                g.FillRectangle(Brushes.CadetBlue, 0, 0, this.Width, HeaderHeight);
                validateColOrderArrays();

                if (_ITable == null)
                {
                    return;
                }
                // Painting indexes _rowSelected by table row, so the array must match the row
                // count first.
                if (_rowSelected.Length != _ITable.NumRows)
                {
                    AdjustRowSelected();
                }

                // calculate x coordinate
                // must keep track of this for all invisible columns though,
                // so we don't call the function for each and every column,
                // which is super slow
                int curX = 0;
                int minRowVisible = getMinimumVisibleRow();
                int maxRowVisible = getMaximumVisibleRow();
                int drawStartX = curX;

                int minColVisible = getMinimumVisibleColumn();
                int maxColVisible = getMaximumVisibleColumn();
                int colIndex = -1;

                // Clips to the whole control area, starting at drawStartX, which is 0 here.
                g.SetClip(new RectangleF(drawStartX, 0, this.Width - drawStartX, this.Height));

                foreach (int i in _displayColOrder)
                {
                    colIndex++;
                    if (colIndex > maxColVisible)
                    {
                        break;
                    }
                    if (colIndex >= minColVisible)
                    {
                        int yValue = minRowVisible * _rowHeight;
                        drawAllRowsForColumn(g, i, curX, yValue, minRowVisible, maxRowVisible);
                    }
                    curX += getColumnDisplayWidth(i);
                }
            }
            catch(Exception e)
            {
                Console.WriteLine(e.Message);
            }

            DrawColumnHeaders(g);

            // The floating header is centred on the pointer, and adding the horizontal scroll
            // cancels the subtraction that DrawColumnHeader applies. A sub-column uses its own
            // width; a top-level column uses its full drawn width.
            if (_dragCol != null)
            {
                if (_dragColX != Int32.MinValue)
                {
                    int width = getColumnDisplayWidth(_dragCol.ColIndex);
                    if (_dragCol.ParentColumn != null)
                    {
                        width = _dragCol.DisplayWidth;
                    }
                    DrawColumnHeader(g, _dragCol, _dragColX - width / 2 + hScrollBar.Value);
                }
            }
            g.SetClip(cliprgn, System.Drawing.Drawing2D.CombineMode.Replace);

            if (spacer.Width > 0)
            {
                using (Pen p = new Pen(Color.LightGray, 3))
                {
                    g.DrawLine(p, spacer.Width, 0, spacer.Width, Height);
                }
            }
        }

        /// <summary>
        /// First display position that is at least partly in view.
        /// </summary>
        protected int getMinimumVisibleRow()
        {
            return vScrollBar.Value / RowHeight;
        }

        /// <summary>
        /// Last display position counted as visible, using the full panel height with the header
        /// included. Example: scroll 0, panel 380 and RowHeight 25 give 380 / 25 - 1 = 14. Drawing
        /// stops at NumDisplayRows regardless.
        /// </summary>
        protected int getMaximumVisibleRow()
        {
            return (vScrollBar.Value + TablePanel.Height) / RowHeight - 1;
        }
        /// <summary>
        /// Display position of the first column whose right edge reaches the horizontal scroll
        /// value, or -1 when there are no columns. Example: widths 100, 100, 100 and scroll 150;
        /// the first right edge, 100, falls short, and the second, 200, reaches it, so the result
        /// is 1.
        /// </summary>
        protected int getMinimumVisibleColumn()
        {
            int curX = 0;
            int start = hScrollBar.Value;
            int returnVal = -1;
            foreach (int i in _displayColOrder)
            {
                returnVal++;
                int colWidth = getColumnDisplayWidth(i);
                if (curX + colWidth >= start)
                {
                    return returnVal;
                }
                curX += colWidth;
            }
            return returnVal;
        }

        /// <summary>
        /// Scans until a column's left edge lies at least a panel width beyond the scroll value,
        /// returning the position reached, clamped to the column range. Example: four or more 100
        /// px columns, panel 250 and scroll 0: the loop stops at position 3, whose left edge 300 is
        /// past 250, so columns 0 to 3 are painted.
        /// </summary>
        protected int getMaximumVisibleColumn()
        {
            int curX = 0;
            int start = hScrollBar.Value;
            int returnVal = -1;
            foreach (int i in _displayColOrder)
            {
                returnVal++;
                if (curX - TablePanel.Width >= start)
                {
                    break;
                }
                curX += getColumnDisplayWidth(i);
            }
            if (returnVal < 0)
            {
                returnVal = 0;
            }
            if (returnVal >= _displayColOrder.Length)
            {
                returnVal = _displayColOrder.Length - 1;
            }
            return returnVal;
        }

        /// <summary>
        /// Draws a parent header in the top band across the combined width of its sub-columns, then
        /// each sub-column header beneath it in display order. A thick line is drawn at each outer
        /// edge from the header bottom to the control's bottom. A selected parent is grey with
        /// black text; otherwise it is navy with white text. When locked, image 4 of the image list
        /// is drawn at the right.
        /// </summary>
        protected void DrawParentColumnHeaders(Graphics g, IColumn col, int x, bool locked)
        {
            string headerText = col.Name;
            if (col.Label != null && col.Label.Length > 0)
            {
                headerText = headerText + lineDelimiter + col.Label;
            }
            int width = getColumnDisplayWidth(col.ColIndex);
            SortedType sortType = col.SortedType;
            Rectangle r = new Rectangle(x - hScrollBar.Value, 0,
                width, _parentColHeaderHeight);
            Rectangle r2 = new Rectangle(r.X, r.Y, r.Width, r.Height);
            r2.Inflate(-1, -1);
            StringFormat drawformat = new StringFormat();
            drawformat.Alignment = StringAlignment.Center;
            drawformat.LineAlignment = StringAlignment.Center;
            Brush fontBrush = Brushes.White;
            if (col.Selected)
            {
                g.FillRectangle(Brushes.DarkGray, r);
                fontBrush = Brushes.Black;
            }
            else
            {
                g.FillRectangle(Brushes.Navy, r);
            }
            g.DrawRectangle(Pens.White, r2);
            g.DrawRectangle(Pens.Black, r);
            g.DrawString(headerText, Font, fontBrush, r, drawformat);

            int leftX = x;
            using (Pen p = new Pen(Brushes.DarkBlue, 2))
            {
                g.DrawLine(p, x - hScrollBar.Value, _headerHeight, x - hScrollBar.Value, Bottom);
                foreach (int i in _displaySubColOrder[col.ColIndex])
                {
                    if (i < col.SubColumns.Length)
                    {
                        IColumn c = col.SubColumns[i];
                        DrawColumnHeader(g, c, leftX);
                        leftX += c.DisplayWidth;
                    }
                }
                g.DrawLine(p, leftX - hScrollBar.Value, _headerHeight, leftX - hScrollBar.Value, Bottom);
            }
            if (locked)
            {
                g.DrawImage(imageList1.Images[4], r2.X + r2.Width - 14, r2.Y + r2.Height / 2 - 8);
            }
        }

        /// <summary>
        /// Draws a header without the lock image.
        /// </summary>
        protected void DrawColumnHeader(Graphics g, IColumn col, int x)
        {
            DrawColumnHeader(g, col, x, false);
        }
        /// <summary>
        /// Plain and sub-column headers occupy the lower band, from the bottom of the parent band
        /// down to HeaderHeight; parent columns are handed to DrawParentColumnHeaders.
        /// </summary>
        protected void DrawColumnHeader(Graphics g, IColumn col, int x, bool locked)
        {
            if (col.HasSubColumns)
            {
                DrawParentColumnHeaders(g, col, x, locked);
                return;
            }
            int sortIndicatorWidth = 8;

            string headerText = col.Name;
            int width = col.DisplayWidth;
            SortedType sortType = col.SortedType;
            int lowerTextMax = _parentColHeaderHeight;
            Rectangle r = new Rectangle(x - hScrollBar.Value, lowerTextMax,
                width, HeaderHeight - lowerTextMax);
            Rectangle r2 = new Rectangle(r.X, r.Y, r.Width, r.Height);
            r2.Inflate(-1, -1);
            StringFormat drawformat = new StringFormat();
            drawformat.Alignment = StringAlignment.Center;
            drawformat.LineAlignment = StringAlignment.Center;
            if (col.Selected)
            {
                g.FillRectangle(SystemBrushes.ControlDark, r);
            }
            else
            {
                g.FillRectangle(SystemBrushes.Control, r);
            }
            g.DrawRectangle(Pens.White, r2);
            g.DrawRectangle(Pens.Black, r);
            g.DrawString(headerText, Font, Brushes.Black, r, drawformat);
            SizeF stringDimensions = g.MeasureString(headerText, Font, 1000, drawformat);

            Region oldClipRegion = g.Clip;
            g.SetClip(r);

            // The sort triangle sits 5 px right of the centred text, kept 3 px inside the right
            // edge. Example: x 100, scroll 0, width 80 and text width 40 give 100 + 40 + 20 + 5 =
            // 165, which is under the limit of 177.
            int textMiddleHorizontally = x - hScrollBar.Value + width / 2 +
                (int)stringDimensions.Width / 2 + 5;
            if (textMiddleHorizontally > x - hScrollBar.Value + width - 3)
            {
                textMiddleHorizontally = x - hScrollBar.Value + width - 3;
            }
            // With the default heights of 25, 60 and 25, this is 4 + 25 + 5 = 34.
            int textMiddleVertically = 4 + lowerTextMax + (HeaderHeight - _rowHeight - lowerTextMax) / 2;
            // The triangle points up for ascending order and down for descending.
            if (sortType == SortedType.ASCENDING)
            {
                g.FillPolygon(Brushes.Gray,
                    new Point[] {
										new Point(textMiddleHorizontally, textMiddleVertically),
										new Point(textMiddleHorizontally - sortIndicatorWidth / 2,
                        textMiddleVertically + sortIndicatorWidth - 2),
										new Point(textMiddleHorizontally + sortIndicatorWidth / 2,
                        textMiddleVertically + sortIndicatorWidth - 2)},
                    System.Drawing.Drawing2D.FillMode.Alternate);
            }
            else if (sortType == SortedType.DESCENDING)
            {
                g.FillPolygon(Brushes.Gray,
                    new Point[] {
										new Point(textMiddleHorizontally, textMiddleVertically + sortIndicatorWidth - 2),
										new Point(textMiddleHorizontally - sortIndicatorWidth / 2, textMiddleVertically),
										new Point(textMiddleHorizontally + sortIndicatorWidth / 2, textMiddleVertically)},
                    System.Drawing.Drawing2D.FillMode.Alternate);
            }
            if (locked)
            {
                g.DrawImage(imageList1.Images[4], x - hScrollBar.Value + width - 14, textMiddleVertically - 4);
            }

            g.SetClip(oldClipRegion, System.Drawing.Drawing2D.CombineMode.Replace);
        }

        /// <summary>
        /// Screen x of a top-level column's left edge; if the column is not in the order, the end
        /// of the table is returned.
        /// </summary>
        protected int GetColumnXPosition(IColumn col)
        {
            int curX = 0;
            foreach (int colIndex in _displayColOrder)
            {
                IColumn c = _ITable.GetColumn(colIndex);
                if (col == c)
                {
                    return curX - hScrollBar.Value;
                }
                curX += getColumnDisplayWidth(colIndex);
            }
            return curX - hScrollBar.Value;
        }

        /// <summary>
        /// Draws the visible headers, advancing curX only for columns the table returns, then draws
        /// the drop marker for a header drag as a 4 px black line.
        /// </summary>
        protected void DrawColumnHeaders(Graphics g)
        {
            int curX = 0;

            int minColVisible = getMinimumVisibleColumn();
            int maxColVisible = getMaximumVisibleColumn();
            int colIndex = -1;
            foreach (int i in _displayColOrder)
            {
                colIndex++;
                if (colIndex > maxColVisible)
                {
                    break;
                }
                IColumn col1 = _ITable.GetColumn(i);
                if (col1 != null)
                {
                    if (colIndex >= minColVisible)
                    {
                        DrawColumnHeader(g, col1, curX);
                    }
                    curX += getColumnDisplayWidth(i);
                }
            }

            if (_dragColToX != Int32.MinValue)
            {
                using (Pen p = new Pen(Color.Black, 4))
                {
                    g.DrawLine(p, _dragColToX, _headerHeight, _dragColToX, this.Height);
                }
            }
        }

        /// <summary>
        /// Finds the column or sub-column whose right edge lies within 4 px of the pointer,
        /// excluding the spacer area. As a side effect, _dragOriginalX is left at that column's
        /// left edge in content coordinates; TablePanel_MouseMove uses it to compute the new width,
        /// so width dragging depends on this call in MouseDown. Example: widths 100 and 80 with the
        /// pointer at content x 178; the second edge, 180, is within 4 px, so the second column is
        /// returned with _dragOriginalX 100.
        /// </summary>
        protected IColumn ptNearColumnEdge(int mousex)
        {
            int curX = 0;
            mousex += hScrollBar.Value;
            for (int i = 0; i < _displayColOrder.Length; i++)
            {
                int index = _displayColOrder[i];
                _dragOriginalX = curX;
                IColumn col = _ITable.GetColumn(index);
                if (col != null)
                {
                    if (col.HasSubColumns)
                    {
                        foreach (int n in _displaySubColOrder[col.ColIndex])
                        {
                            if (n < col.SubColumns.Length)
                            {
                                IColumn subcol = col.SubColumns[n];
                                _dragOriginalX = curX;
                                curX += subcol.DisplayWidth;
                                if (mousex >= curX - 4 && mousex <= curX + 4 &&
                                    mousex - hScrollBar.Value > spacer.Width)
                                {
                                    return subcol;
                                }
                            }
                        }
                    }
                    else
                    {
                        curX += col.DisplayWidth;
                        if (mousex >= curX - 4 && mousex <= curX + 4 && mousex - hScrollBar.Value > spacer.Width)
                        {
                            return col;
                        }
                    }
                }
            }
            return null;
        }
        #endregion

        #region event handlers
        protected void TablePanel_Paint(object sender, PaintEventArgs e)
        {
            DrawTableData(e.Graphics);
        }

        /// <summary>
        /// Scrolling repaints the panel; painting reads the scroll value itself.
        /// </summary>
        protected void hScrollBar_Scroll(object sender, ScrollEventArgs e)
        {
            handleEnables();
            TablePanel.Invalidate(true);
        }

        protected void vScrollBar_Scroll(object sender, ScrollEventArgs e)
        {
            handleEnables();
            TablePanel.Invalidate(true);
        }

        /// <summary>
        /// Scroll ranges depend on the panel size, so they are recomputed on every resize.
        /// </summary>
        protected void TablePanel_Resize(object sender, EventArgs e)
        {
            AdjustScrollbars();
        }

        /// <summary>
        /// Each wheel event moves the selection one row through the arrow-key code, however far the
        /// wheel turned.
        /// </summary>
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            try
            {
                if (e.Delta > 0)
                {
                    TableControl_KeyDown(null, new KeyEventArgs(Keys.Up));
                }
                else
                {
                    TableControl_KeyDown(null, new KeyEventArgs(Keys.Down));
                }
            }
            catch (Exception exc)
            {
                Console.WriteLine("Exception in TableControl.OnMouseWheel: " + exc.Message);
            }
        }

        /// <summary>
        /// Computes the screen x for the drop marker. For a top-level column it is the left edge of
        /// the column it would land before; for a sub-column it is the target position within its
        /// parent plus the parent's screen x.
        /// </summary>
        protected int getDragColToPosition(IColumn dragCol, int x)
        {
            int newCX = Int32.MinValue;
            if (dragCol.ParentColumn == null)
            {
                PtInWhichColumnCentered(x, out newCX);
                newCX -= hScrollBar.Value;
                newCX += spacer.Width;
            }
            else
            {
                int parentColX = GetColumnXPosition(dragCol.ParentColumn);
                PtInWhichSubColumnCentered(dragCol.ParentColumn, x - parentColX, out newCX);
                newCX += parentColX;
            }
            return newCX;
        }

        /// <summary>
        /// Moves the dragged column to just before the column under the drop point, by rebuilding
        /// the order without it and inserting it ahead of the target. Example: order {0,1,2,3} with
        /// 3 dragged onto 1 gives {0,3,1,2}. Dropping a column on itself changes nothing.
        /// Sub-columns are reordered the same way within their parent's list. Column moves raise
        /// ColOrderEvent, and both paths then mark the table dirty and redraw.
        /// </summary>
        protected void handleColumnDragged(IColumn dragCol, int x)
        {
            int curX = 0;
            if (dragCol.ParentColumn == null)
            {
                IColumn oCol = PtInWhichColumnCentered(x, out curX);
                int whichCol = oCol.ColIndex;
                if (whichCol != _dragCol.ColIndex)
                {
                    // move whichCol to where dragCol was
                    ArrayList t = new ArrayList();
                    foreach (int oldidx in _displayColOrder)
                    {
                        if (oldidx != dragCol.ColIndex)
                        {
                            if (oldidx == whichCol)
                            {
                                t.Add(dragCol.ColIndex);
                            }
                            t.Add(oldidx);
                        }
                    }

                    // A target index of -1 appends the dragged column at the end.
                    if (whichCol == -1)
                    {
                        t.Add(dragCol.ColIndex);
                    }

                    _displayColOrder = new int[t.Count];
                    for (int j = 0; j < t.Count; j++)
                    {
                        _displayColOrder[j] = (int)t[j];
                    }
                    colOrderChanged();
                }
            }
            else
            {
                IColumn oCol = PtInWhichSubColumnCentered(dragCol.ParentColumn, x - GetColumnXPosition(dragCol.ParentColumn),
                                                          out curX);
                int whichCol = oCol.SubColIndex;
                if (whichCol != _dragCol.SubColIndex)
                {
                    ArrayList t = new ArrayList();
                    foreach (int oldidx in _displaySubColOrder[dragCol.ParentColumn.ColIndex])
                    {
                        if (oldidx != dragCol.SubColIndex)
                        {
                            if (oldidx == whichCol)
                            {
                                t.Add(dragCol.SubColIndex);
                            }
                            t.Add(oldidx);
                        }
                    }

                    if (whichCol == -1)
                    {
                        t.Add(dragCol.SubColIndex);
                    }

                    // The sub-column list is rewritten in place, so the same list object stays in
                    // _displaySubColOrder.
                    _displaySubColOrder[dragCol.ParentColumn.ColIndex].Clear();
                    for (int j = 0; j < t.Count; j++)
                    {
                        _displaySubColOrder[dragCol.ParentColumn.ColIndex].Add((int)t[j]);
                    }
                }
            }
            DoDirty();
            Redraw();
        }


        /// <summary>
        /// Ends any drag. A plain click on an already selected header deselects it, provided there
        /// was no drag and no new selection on the way down. A pending column move is applied
        /// before all drag state is reset, and any exception is shown in a message box.
        /// </summary>
        protected void TablePanel_MouseUp(object sender, MouseEventArgs e)
        {
            try
            {
                if (e.Y <= HeaderHeight)
                {
                    IColumn col1 = ptNearColumnEdge(e.X);
                    if (col1 == null)
                    {
                        IColumn col = PtInWhichColumn(e.X, e.Y);
                        if (col != null && col.Selected && !_mouseDragged && !_bSelectedStateChanged)
                        {
                            col.Selected = false;
                        }
                    }
                }
                if (_dragCol != null)
                {
                    handleColumnDragged(_dragCol, e.X);
                }
                _bSelectedStateChanged = false;
                _mouseDragged = false;
                _dragColWidthCol = null;
                _dragCol = null;
                _dragColX = Int32.MinValue;
                _draggingHeader = false;
                _draggingParentHeader = false;
                _dragging = false;
                handleEnables();
                Invalidate(true);
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message);
            }
        }

        /// <summary>
        /// Dispatches mouse-down. With the left button, a press within 3 px of either header
        /// boundary starts a height drag. In the header, a press starts a width drag near a column
        /// edge, or else selects the clicked column and starts a move drag. Below the header, Ctrl
        /// alone toggles one row, Shift selects a range from the anchor, and a plain left click
        /// selects one row or opens a link. A right click selects a header or shows a menu-field
        /// column's value menu. Exceptions are discarded.
        /// </summary>
        protected void TablePanel_MouseDown(object sender, MouseEventArgs e)
        {
            try
            {
                if (!TablePanel.Focused)
                {
                    TablePanel.Focus();
                }

                if (e.Button == MouseButtons.Left || e.Button == MouseButtons.Right)
                {
                    if (e.Button != MouseButtons.Right)
                    {
                        _dragging = true;
                        // Header-height dragging starts within 3 px of HeaderHeight, and
                        // parent-band dragging within 3 px of the band's bottom; both return
                        // before any selection happens.
                        if (e.Y >= HeaderHeight - 3 && e.Y <= HeaderHeight + 3)
                        {
                            _draggingHeader = true;
                            return;
                        }
                        if (e.Y >= _parentColHeaderHeight - 3 && e.Y <= _parentColHeaderHeight + 3)
                        {
                            _draggingParentHeader = true;
                            return;
                        }
                    }
                    _draggingHeader = _draggingParentHeader = false;
                    if (e.Y <= HeaderHeight && e.Button != MouseButtons.Right)
                    {
                        IColumn col1 = ptNearColumnEdge(e.X);
                        if (col1 != null)
                        {
                            // Near a sub-column edge, only the lower band starts a width drag; in
                            // the parent band, the click falls through to column selection.
                            if (col1.ParentColumn == null || e.Y >= _parentColHeaderHeight)
                            {
                                _dragColWidthCol = col1;
                                return;
                            }
                            else
                            {
                                _dragColWidthCol = null;
                            }
                        }

                        // The column under the pointer is selected and becomes the move-drag
                        // column until mouse-up.
                        IColumn col = PtInWhichColumn(e.X, e.Y);
                        if (col != null)
                        {
                            // Without Ctrl or Shift, the click replaces the column selection; with
                            // Ctrl, other columns stay selected.
                            if ((ModifierKeys & Keys.Control) == 0 && (ModifierKeys & Keys.Shift) == 0)
                            {
                                // unselect other columns
                                foreach (IColumn c in _ITable.AllColumns)
                                {
                                    if (c != col)
                                    {
                                        c.Selected = false;
                                    }
                                }
                            }
                            if (!col.Selected)
                            {
                                _bSelectedStateChanged = true;
                            }
                            // Shift extends a range from _lastColSelected. If the two ends are at
                            // different levels, or are sub-columns of different parents, both ends
                            // are raised to their parents and the range runs over top-level
                            // columns. Otherwise the range runs over the sub-columns of one
                            // parent.
                            if ((Keys.Shift & ModifierKeys) > 0 && _lastColSelected != null)
                            {
                                if (col.ParentColumn == null && _lastColSelected.ParentColumn != null)
                                {
                                    _lastColSelected.Selected = false;
                                    _lastColSelected = _lastColSelected.ParentColumn;
                                }
                                if (col.ParentColumn != null && _lastColSelected.ParentColumn != null &&
                                    col.ParentColumn != _lastColSelected.ParentColumn)
                                {
                                    _lastColSelected.Selected = false;
                                    _lastColSelected = _lastColSelected.ParentColumn;
                                    col.Selected = false;
                                    col = col.ParentColumn;
                                }
                                if (_lastColSelected == null || _lastColSelected.ParentColumn == null)
                                {
                                    if (col.ParentColumn != null)
                                    {
                                        col.Selected = false;
                                        col = col.ParentColumn;
                                    }
                                    int last = -1;
                                    int current = -1;
                                    for (int i = 0; i < _displayColOrder.Length; i++)
                                    {
                                        if (_ITable.GetColumn(_displayColOrder[i]) == _lastColSelected)
                                        {
                                            last = i;
                                        }
                                        if (_ITable.GetColumn(_displayColOrder[i]) == col)
                                        {
                                            current = i;
                                        }
                                    }
                                    if (last > current)
                                    {
                                        int ct = last;
                                        last = current;
                                        current = ct;
                                    }
                                    // Selects every column between the two positions, inclusive.
                                    for (int i = last; i <= current; i++)
                                    {
                                        _ITable.GetColumn(_displayColOrder[i]).Selected = true;
                                    }
                                }
                                else
                                {
                                    IColumn pc = col.ParentColumn;
                                    int old = -1;
                                    int n = -1;
                                    for (int i = 0; i < _displaySubColOrder[pc.ColIndex].Count; i++)
                                    {
                                        if (pc.SubColumns[_displaySubColOrder[pc.ColIndex][i]] == _lastColSelected)
                                        {
                                            old = i;
                                        }
                                        if (pc.SubColumns[_displaySubColOrder[pc.ColIndex][i]] == col)
                                        {
                                            n = i;
                                        }
                                    }
                                    if (old > n)
                                    {
                                        int ct = old;
                                        old = n;
                                        n = ct;
                                    }
                                    for (int i = old; i <= n; i++)
                                    {
                                        pc.SubColumns[_displaySubColOrder[pc.ColIndex][i]].Selected = true;
                                    }
                                }
                            }
                            // The clicked column becomes the new range anchor and is reported
                            // through SelectedColChangedEvent.
                            _lastColSelected = col;
                            col.Selected = true;
                            if (SelectedColChangedEvent != null)
                            {
                                SelectedColChangedEvent(col.ColIndex, col.SubColIndex);
                            }
                            // The clicked column's own parent, or its sub-columns, are deselected.
                            if (col.ParentColumn != null)
                            {
                                col.ParentColumn.Selected = false;
                            }
                            else if (col.HasSubColumns)
                            {
                                foreach (IColumn c in col.SubColumns)
                                {
                                    c.Selected = false;
                                }
                            }
                            _dragCol = col;
                        }
                        TablePanel.Invalidate(true);
                        handleEnables();
                        return;
                    }

                    // Ctrl alone toggles one row and makes it, or nothing, the current row; other
                    // rows keep their state.
                    if (ModifierKeys == Keys.Control)
                    {
                        int rowClicked = PtInWhichRow(e.Y);
                        int rowIndex = -1;
                        if (rowClicked >= 0)
                        {
                            rowIndex = _displayRowOrder[rowClicked];
                            _lastSelectedDisplayRow = rowClicked;
                        }
                        if (rowIndex >= 0)
                        {
                            _rowSelected[rowIndex] = !_rowSelected[rowIndex];
                            if (_rowSelected[rowIndex])
                            {
                                SelectedRowIndex = rowIndex;
                            }
                            else
                            {
                                SelectedRowIndex = -1;
                            }
                        }
                        ensureVisible();
                        handleEnables();
                        TablePanel.Invalidate(true);
                    }
                    else if ((Keys.Shift & ModifierKeys) > 0)
                    {
                        // Shift selects from the anchor display position to the clicked one, in
                        // either direction; without Ctrl, the previous selection is dropped first.
                        // The anchor itself does not move, so repeated shift-clicks pivot on it.
                        int rowClicked = PtInWhichRow(e.Y);
                        if (rowClicked >= 0)
                        {
                            int last = _lastSelectedDisplayRow;
                            int current = rowClicked;
                            if (last > current)
                            {
                                int ct = last;
                                last = current;
                                current = ct;
                            }
                            if ((Keys.Control & ModifierKeys) == 0)
                            {
                                ClearSelected(false);
                            }
                            for (int i = last; i <= current; i++)
                            {
                                _rowSelected[_displayRowOrder[i]] = true;
                            }
                            selectionChanged();
                            handleEnables();
                            TablePanel.Invalidate(true);
                        }
                    }
                    else if (e.Button == MouseButtons.Left)
                    {
                        int rowClicked = PtInWhichRow(e.Y);
                        int rowIndex = -1;
                        if (rowClicked >= 0)
                        {
                            if (rowClicked < _displayRowOrder.Length)
                            {
                                IColumn clickedCol = PtInWhichColumn(e.X, e.Y);
                                rowIndex = _displayRowOrder[rowClicked];
                                if (clickedCol != null && clickedCol.IsLink)
                                {
                                    String dataStr = _ITable.GetDataStr(rowIndex, clickedCol.ColIndex, clickedCol.SubColIndex);
                                    if (!(dataStr.StartsWith("\\") || dataStr.StartsWith("http:") || dataStr.StartsWith("https:")))
                                    {
                                        dataStr = "http://" + dataStr;
                                    }
                                    System.Diagnostics.Process.Start(dataStr);
                                    return;
                                }
                                _lastSelectedDisplayRow = rowClicked;
                            }
                            else
                            {
                                _lastSelectedDisplayRow = -1;
                            }
                        }
                        // A plain left click replaces the selection with the clicked row.
                        if (_rowSelected.Length > rowIndex && rowIndex != -1)
                        {
                            if (!_rowSelected[rowIndex] || e.Button == MouseButtons.Left)
                            {
                                ClearSelected(false);
                            }
                            if (rowIndex != -1)
                            {
                                _rowSelected[rowIndex] = true;
                                SelectedRowShowing = true;
                            }
                            SelectedRowIndex = rowIndex;
                            ensureVisible();
                            handleEnables();
                            TablePanel.Invalidate(true);
                            updateStatusBar();
                        }
                    }
                }
                // A right-click in the header selects that column and clears other columns only if
                // it was not already selected, so an existing multi-column selection survives.
                if (e.Button == MouseButtons.Right)
                {
                    IColumn col = PtInWhichColumn(e.X, e.Y);
                    if (e.Y <= HeaderHeight)
                    {
                        // If user right clicks on a header, which is not currently selected, 
                        // then unselect all the other headers and select the current one.  
                        if (col != null)
                        {
                            if (!col.Selected)
                            {
                                // Unselect all the other headers.
                                foreach (IColumn c in _ITable.AllColumns)
                                {
                                    c.Selected = false;
                                }
                            }
                            // Select the current header.
                            col.Selected = true;
                            _lastColSelected = col;
                        }
                        Invalidate(true);
                        return;
                    }
                    // On a menu-field column, a right-click in the body shows the column's entries
                    // plus Other...; menuFieldCol_click and menuFieldColOther_click then write the
                    // choice to every selected row.
                    if (col != null && col.MenuField)
                    {
                        string[] menuFields = col.MenuFieldEntries;
                        _menuFieldColumn = col;
                        ContextMenu cm = new ContextMenu();
                        foreach (string val in menuFields)
                        {
                            cm.MenuItems.Add(val, new EventHandler(this.menuFieldCol_click));
                        }
                        cm.MenuItems.Add("Other...", new EventHandler(this.menuFieldColOther_click));
                        cm.Show(TablePanel, new Point(e.X, e.Y));
                    }
                }
            }
            catch { }
        }

        protected void link_click(object sender, EventArgs e)
        {
            MenuItem mi = sender as MenuItem;
            string val = mi.Text.Replace("Goto ", "");
            if (!(val.StartsWith("\\") || val.StartsWith("http:") || val.StartsWith("https:")))
            {
                val = "http://" + val;
            }
            System.Diagnostics.Process.Start(val);
        }

        /// <summary>
        /// Writes the chosen entry into every selected row of the column remembered at right-click,
        /// then clears the text cache so the new values are painted.
        /// </summary>
        protected void menuFieldCol_click(object sender, EventArgs e)
        {
            MenuItem mi = sender as MenuItem;
            if (mi != null)
            {
                int[] selectedRows = SelectedRowIndices;
                foreach (int row in selectedRows)
                {
                    _ITable.SetDataForMenuFieldCol(_menuFieldColumn, row, mi.Text);
                }
                ClearHash();
                Invalidate(true);
                DoDirty();
                TablePanel.Invalidate();
            }
        }

        /// <summary>
        /// Lets the user enter a value. A value not already among the column's entries is appended
        /// to them, then written to every selected row.
        /// </summary>
        protected void menuFieldColOther_click(object sender, EventArgs e)
        {
            if (_menuFieldColumn == null)
            {
                return;
            }
            if (!_menuFieldColumn.MenuField)
            {
                return;
            }
            MenuFieldDlg dlg = new MenuFieldDlg();
            dlg.Data = _menuFieldColumn.MenuFieldEntries;
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                bool found = false;
                string sVal = dlg.Value;
                string[] data = dlg.Data;
                foreach (string s in data)
                {
                    if (s == sVal)
                    {
                        found = true;
                    }
                }
                if (!found)
                {
                    string[] temp = data;
                    data = new string[temp.Length + 1];
                    for (int i = 0; i < temp.Length; i++)
                    {
                        data[i] = temp[i];
                    }
                    data[data.Length - 1] = sVal;
                }
                _menuFieldColumn.MenuFieldEntries = data;

                int[] selectedRows = SelectedRowIndices;
                foreach (int row in selectedRows)
                {
                    _ITable.SetDataForMenuFieldCol(_menuFieldColumn, row, sVal);
                }
                ClearHash();
                Invalidate(true);
                DoDirty();
            }
        }

        /// <summary>
        /// Handles drags in progress in priority order: header height, parent-band height, column
        /// width, then column move. Otherwise it sets the cursor and chooses the context menu.
        /// Exceptions are discarded.
        /// </summary>
        protected void TablePanel_MouseMove(object sender, MouseEventArgs e)
        {

            try
            {
                if (_ITable == null)
                {
                    return;
                }
                _lastMouseX = e.X;
                _lastMouseY = e.Y;

                if (e.Button == MouseButtons.Left)
                {
                    _mouseDragged = true;
                }
                if (_draggingHeader)
                {
                    // The header cannot shrink below 15 px under the parent band, and positions
                    // below the panel are ignored.
                    int minHeight = 15 + _parentColHeaderHeight;
                    if (e.Y < TablePanel.Height)
                    {
                        if (e.Y > minHeight)
                        {
                            HeaderHeight = e.Y;
                        }
                        else
                        {
                            HeaderHeight = minHeight;
                        }
                    }
                    Invalidate(true);
                    return;
                }
                if (_draggingParentHeader)
                {
                    if (e.Y < TablePanel.Height)
                    {
                        if (e.Y > 15)
                        {
                            // Moving the parent-band boundary shifts HeaderHeight by the same
                            // amount, keeping the lower band's height. Example: moving the
                            // boundary from 25 to 35 with HeaderHeight 60 gives 70. The band stays
                            // at least 15 px tall.
                            int diff = e.Y - _parentColHeaderHeight;
                            HeaderHeight += diff;
                            _parentColHeaderHeight = e.Y;
                        }
                        else
                        {
                            int diff = 15 - _parentColHeaderHeight;
                            HeaderHeight += diff;
                            _parentColHeaderHeight = 15;
                        }
                    }
                    Invalidate(true);
                    return;
                }
                if (_dragColWidthCol != null)
                {
                    // The new width is the pointer's content x minus the column's left edge
                    // recorded by ptNearColumnEdge; widths of 5 px or less are ignored.
                    int width = e.X + hScrollBar.Value - _dragOriginalX;
                    if (width > 5)
                    {
                        _dragColWidthCol.DisplayWidth = width;
                        calculateTableWidth();
                        AdjustScrollbars();
                    }
                    Invalidate(true);
                    return;
                }
                _dragColToX = Int32.MinValue;
                // During a move drag, the floating header follows the pointer and the drop marker
                // is recomputed.
                if (_dragCol != null)
                {
                    _dragColX = e.X;
                    _dragColToX = getDragColToPosition(_dragCol, e.X);
                    Invalidate(true);
                    return;
                }
                else
                {
                    _dragColX = Int32.MinValue;
                }
                // Cursor hints: a horizontal split over either header boundary, a vertical split
                // over a resizable column edge.
                if (e.Y >= HeaderHeight - 3 && e.Y <= HeaderHeight + 3)
                {
                    Cursor = Cursors.HSplit;
                }
                else if (e.Y >= _parentColHeaderHeight - 3 &&
                        e.Y <= _parentColHeaderHeight + 3)
                {
                    Cursor = Cursors.HSplit;
                }
                else
                {
                    IColumn col = ptNearColumnEdge(e.X);
                    if (col == null)
                    {
                        Cursor = Cursors.Default;
                    }
                    else if (col.ParentColumn == null && e.Y <= HeaderHeight)
                    {
                        Cursor = Cursors.VSplit;
                    }
                    else if (col.ParentColumn != null && e.Y <= HeaderHeight && e.Y >= _parentColHeaderHeight)
                    {
                        Cursor = Cursors.VSplit;
                    }
                    else
                    {
                        Cursor = Cursors.Default;
                    }
                }

                // The header gets the column menu. The body gets the row-marking menu, except
                // while the left button is held, when it gets contextMenu2.
                if (e.Y <= HeaderHeight && e.Button != MouseButtons.Left)
                {
                    TablePanel.ContextMenu = contextMenu1;
                }
                else
                {
                    if (e.Button != MouseButtons.Left)
                    {
                        TablePanel.ContextMenu = contextMenuMarkRow;
                    }
                    else
                    {
                        TablePanel.ContextMenu = contextMenu2;
                        // Dragging with the left button and no modifier moves the single selection
                        // to the row under the pointer, clearing only the previous current row's
                        // flag.
                        if (e.Button == MouseButtons.Left && ModifierKeys == Keys.None)
                        {
                            int rowClicked = PtInWhichRow(e.Y);
                            if (rowClicked > _displayRowOrder.Length)
                            {
                                rowClicked = -1;
                            }
                            int rowIndex = -1;
                            if (rowClicked >= 0)
                            {
                                rowIndex = _displayRowOrder[rowClicked];
                                _lastSelectedDisplayRow = rowClicked;
                            }
                            if (_selectedRowIndex != rowIndex)
                            {
                                if (_selectedRowIndex >= 0)
                                {
                                    _rowSelected[_selectedRowIndex] = false;
                                }
                                if (rowIndex >= 0 && rowIndex < _rowSelected.Length)
                                {
                                    _rowSelected[rowIndex] = true;
                                }
                                SelectedRowIndex = rowIndex;
                                ensureVisible();
                                handleEnables();
                                TablePanel.Invalidate(true);
                            }
                        }

                    }
                }
            }
            catch
            {
            }
        }

        protected void TablePanel_MouseLeave(object sender, EventArgs e)
        {
            Cursor = Cursors.Default;
        }

        /// <summary>
        /// Moves the selection down one row, as the Down key would.
        /// </summary>
        public void downKey()
        {
            TableControl_KeyDown(null, new KeyEventArgs(Keys.Down));
        }

        /// <summary>
        /// Makes rowindex the only selected row, records its display position as the anchor and
        /// scrolls it into view. rowindex must be a valid table row; if it is not displayed, the
        /// anchor keeps its old value.
        /// </summary>
        public void SelectAndShowRow(int rowindex)
        {
            ClearSelected(false);
            SelectedRowShowing = true;
            _rowSelected[rowindex] = true;
            SelectedRowIndex = rowindex;
            for (int i = 0; i < _displayRowOrder.Length; i++)
            {
                if (_displayRowOrder[i] == rowindex)
                {
                    _lastSelectedDisplayRow = i;
                    break;
                }
            }
            ensureVisible();
            Invalidate(true);
        }

        /// <summary>
        /// Home and End select the first and last displayed rows, and Page Up and Page Down scroll
        /// a page without changing the selection. Up and Down move the single selection one display
        /// position, clamped to the ends, and Left and Right scroll horizontally by SmallChange.
        /// Handled keys set e.Handled.
        /// </summary>
        protected void TableControl_KeyDown(object sender, KeyEventArgs e)
        {
            if (_ITable == null)
            {
                return;
            }
            if (e.KeyCode == Keys.Home)
            {
                if (_displayRowOrder.Length > 0)
                {
                    _lastSelectedDisplayRow = 0;
                    ClearSelected(false);
                    _rowSelected[_displayRowOrder[_lastSelectedDisplayRow]] = true;
                    SelectedRowIndex = _displayRowOrder[_lastSelectedDisplayRow];
                    ensureVisible();
                    Invalidate(true);
                    e.Handled = true;
                    return;
                }
            }
            if (e.KeyCode == Keys.End)
            {
                if (_displayRowOrder.Length > 0)
                {
                    _lastSelectedDisplayRow = _displayRowOrder.Length - 1;
                    ClearSelected(false);
                    _rowSelected[_displayRowOrder[_lastSelectedDisplayRow]] = true;
                    SelectedRowIndex = _displayRowOrder[_lastSelectedDisplayRow];
                    ensureVisible();
                    Invalidate(true);
                    e.Handled = true;
                    return;
                }
            }
            if (e.KeyCode == Keys.Prior)
            {
                // Page Up moves one page toward the top, stopping at 0.
                int inc = vScrollBar.Value - vScrollBar.LargeChange;
                if (inc < 0)
                {
                    inc = 0;
                }
                vScrollBar.Value = inc;
                Invalidate(true);
                e.Handled = true;
                return;
            }
            if (e.KeyCode == Keys.Next)
            {
                int inc = vScrollBar.Value + vScrollBar.LargeChange;
                if (inc > vScrollBar.Maximum)
                {
                    inc = vScrollBar.Maximum;
                }
                vScrollBar.Value = inc;
                Invalidate(true);
                e.Handled = true;
                return;
            }
            if (e.KeyCode == Keys.Up)
            {
                // Up from position 0, or from -1, stays on the first row.
                _lastSelectedDisplayRow--;
                if (_lastSelectedDisplayRow < 0)
                {
                    _lastSelectedDisplayRow = 0;
                }
                if (_lastSelectedDisplayRow < _displayRowOrder.Length)
                {
                    ClearSelected(false);
                    _rowSelected[_displayRowOrder[_lastSelectedDisplayRow]] = true;
                    SelectedRowIndex = _displayRowOrder[_lastSelectedDisplayRow];
                    ensureVisible();
                    Invalidate(true);
                }
                e.Handled = true;
                return;
            }
            if (e.KeyCode == Keys.Down)
            {
                // With no displayed rows, the anchor becomes -1 and nothing is selected.
                _lastSelectedDisplayRow++;
                if (_lastSelectedDisplayRow >= _displayRowOrder.Length)
                {
                    _lastSelectedDisplayRow = _displayRowOrder.Length - 1;
                }
                if (_lastSelectedDisplayRow >= 0 && _lastSelectedDisplayRow < _displayRowOrder.Length)
                {
                    ClearSelected(false);
                    _rowSelected[_displayRowOrder[_lastSelectedDisplayRow]] = true;
                    SelectedRowIndex = _displayRowOrder[_lastSelectedDisplayRow];
                    ensureVisible();
                    Invalidate(true);
                }
                e.Handled = true;
                return;
            }

            if (e.KeyCode == Keys.Right)
            {
                // Clamped to Maximum - LargeChange, the last offset that still fills the panel.
                int inc = hScrollBar.Value + hScrollBar.SmallChange;
                if (inc > hScrollBar.Maximum - hScrollBar.LargeChange)
                {
                    inc = hScrollBar.Maximum - hScrollBar.LargeChange;
                }
                if (inc < 0)
                {
                    inc = 0;
                }
                hScrollBar.Value = inc;
                Invalidate(true);
                e.Handled = true;
                return;
            }
            if (e.KeyCode == Keys.Left)
            {
                int inc = hScrollBar.Value - hScrollBar.SmallChange;
                if (inc > hScrollBar.Maximum - hScrollBar.LargeChange)
                {
                    inc = hScrollBar.Maximum - hScrollBar.LargeChange;
                }
                if (inc < 0)
                {
                    inc = 0;
                }
                hScrollBar.Value = inc;
                Invalidate(true);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Forwards focus to the panel, which receives the key events.
        /// </summary>
        protected override void OnGotFocus(EventArgs e)
        {
            TablePanel.Focus();
        }

        /// <summary>
        /// Every resize replaces the scrollbars and recomputes their ranges.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            ReAddScrollbars();
        }

        /// <summary>
        /// The header menu acts on _lastColSelected. Find is enabled for any non-parent column,
        /// statistics only for INT and FLOAT columns, and Date Format is shown only for DATE
        /// columns.
        /// </summary>
        private void contextMenu1_Popup(object sender, EventArgs e)
        {
            if (_lastColSelected == null || _lastColSelected.HasSubColumns)
            {
                miColumnStats.Enabled = false;
                miFind.Enabled = false;
                miDateFormat.Visible = false;
                return;
            }
            else
            {
                miFind.Enabled = true;
            }
            if (_lastColSelected.Type == TableColumnType.FLOAT || _lastColSelected.Type == TableColumnType.INT)
            {
                miColumnStats.Enabled = true;
            }
            else
            {
                miColumnStats.Enabled = false;
            }
            miDateFormat.Visible = _lastColSelected.Type == TableColumnType.DATE;
        }
        #endregion

        #region private methods
        /// <summary>
        /// Returns selected columns in display order, each parent before its selected sub-columns.
        /// </summary>
        public IColumn[] GetSelectedColumns()
        {
            ArrayList selectedCols = new ArrayList();
            foreach (int c in _displayColOrder)
            {
                IColumn col = _ITable.GetColumn(c);
                if (col != null)
                {
                    if (col.Selected)
                    {
                        selectedCols.Add(col);
                    }
                    if (col.HasSubColumns)
                    {
                        foreach (int i in _displaySubColOrder[col.ColIndex])
                        {
                            if (i < col.SubColumns.Length)
                            {
                                IColumn sc = col.SubColumns[i];
                                if (sc.Selected)
                                {
                                    selectedCols.Add(sc);
                                }
                            }
                        }
                    }
                }
            }

            IColumn[] ret = new IColumn[selectedCols.Count];
            for (int j = 0; j < ret.Length; j++)
            {
                ret[j] = (IColumn)selectedCols[j];
            }
            return ret;
        }

        /// <summary>
        /// Returns the first selected column in display order, or null; the toolbar sort buttons
        /// use it.
        /// </summary>
        IColumn GetSelectedColumn()
        {
            IColumn[] selected = GetSelectedColumns();
            if (selected.Length > 0)
            {
                return selected[0];
            }
            return null;
        }

        /// <summary>
        /// After the chooser closes, the view scrolls back to the leftmost column.
        /// </summary>
        private void ShowColumnChooser()
        {
            ColumnChooserDlg dlg = new ColumnChooserDlg(this);
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                colOrderChanged();
            }
            hScrollBar.Value = 0;
            ensureVisible();
        }

        /// <summary>
        /// Shows the filter dialog and applies the filter on OK.
        /// </summary>
        private void doFilter()
        {
            if (_filterForm == null)
            {
                _filterForm = new BasicFilterForm(this);
            }
            _filterForm.TheTableControl = this;
            if (_filterForm.ShowDialog() == DialogResult.OK)
            {
                RunFilter();
            }
        }

        /// <summary>
        /// Rebuilds _displayRowOrder from the filter held by the filter form; with no filter keys,
        /// every row is shown in table order. Otherwise each key is bound to a source: Index to the
        /// 1-based row number, a column name to that column, and parent.sub to a sub-column. The
        /// wildcard forms &lt;all columns&gt;.sub and &lt;any column&gt;.sub bind to a list of that
        /// sub-column across all parents. Each row's values go to TableFilter.Result, and passing
        /// rows are kept in table order, so any earlier sort is dropped.
        /// </summary>
        public void RunFilter()
        {
            if (ITable == null || ITable.NumCols == 0)
            {
                return;
            }
            if (InvokeRequired)
            {
                Invoke(new FormProgressWithThread.Updater(RunFilter));
                return;
            }
            SelectedRowShowing = false;
            ArrayList logicKeys = new ArrayList();
            // Collects the names the filter references.
            TableFilter.GetKeyList(ref logicKeys);
            if (logicKeys.Count < 1)
            {
                // SelectedRowShowing is only recomputed here when the selection array already
                // matches the row count.
                _displayRowOrder = new int[ITable.NumRows];
                if (_rowSelected.Length != _ITable.NumRows)
                {
                    for (int i = 0; i < ITable.NumRows; i++)
                    {
                        _displayRowOrder[i] = i;
                    }
                }
                else
                {
                    for (int i = 0; i < ITable.NumRows; i++)
                    {
                        _displayRowOrder[i] = i;
                        if (IsSelected(i))
                        {
                            SelectedRowShowing = true;
                        }
                    }
                }
                rowOrderChanged();
                AdjustScrollbars();
                Redraw();
                DoDirty();
                handleEnables();
                ensureVisible();
                return;
            }
            System.Collections.Hashtable keyedcolumns = new System.Collections.Hashtable();
            string pat;
            string pat2;
            string pat3;
            // Point(X, Y) encodes the source: a Y of -1 means top-level column X, and an X of
            // Int32.MaxValue means the row number.
            keyedcolumns[indexMarker] = new System.Drawing.Point(Int32.MaxValue, -1);
            for (int i = 0; i < ITable.NumCols; i++)
            {
                IColumn col = ITable.GetColumn(i);
                if (col.HasSubColumns)
                {
                    for (int j = 0; j < col.SubColumns.Length; j++)
                    {
                        pat = col.ToString() + titleDelimiter + col.SubColumns[j];
                        pat2 = "<any column>" + titleDelimiter + col.SubColumns[j];
                        pat3 = "<all columns>" + titleDelimiter + col.SubColumns[j];

                        // An exact parent.sub key takes precedence, then <all columns>, then <any
                        // column>, so each sub-column gets at most one binding.
                        if (logicKeys.Contains(pat))
                        {
                            keyedcolumns[pat] = new System.Drawing.Point(i, j);
                        }
                        else if (logicKeys.Contains(pat3))
                        {
                            if (!keyedcolumns.ContainsKey(pat3))
                            {
                                keyedcolumns[pat3] = new System.Collections.ArrayList();
                            }
                            ((System.Collections.ArrayList)keyedcolumns[pat3]).Add(new System.Drawing.Point(i, j));
                        }
                        else if (logicKeys.Contains(pat2))
                        {
                            if (!keyedcolumns.ContainsKey(pat2))
                            {
                                keyedcolumns[pat2] = new System.Collections.ArrayList();
                            }
                            ((System.Collections.ArrayList)keyedcolumns[pat2]).Add(new System.Drawing.Point(i, j));
                        }
                    }
                }
                else
                {
                    pat = col.ToString();
                    if (logicKeys.Contains(pat))
                    {
                        keyedcolumns[pat] = new System.Drawing.Point(i, -1);
                    }
                }
            }
            Queue resultRows = new Queue();
            System.Collections.Hashtable values = new System.Collections.Hashtable();
            // Each row reuses the same values table, and every bound key is overwritten for each
            // row.
            for (int r = 0; r < ITable.NumRows; r++)
            {
                // Row numbers given to the filter are 1-based, so table row 0 is Index 1.
                values[LogicNode.IndexKey] = r + 1;
                System.Collections.IDictionaryEnumerator e = keyedcolumns.GetEnumerator();
                while (e.MoveNext())
                {
                    if (e.Value is System.Drawing.Point)
                    {
                        System.Drawing.Point p = (System.Drawing.Point)e.Value;
                        if (p.Y < 0)
                        {
                            if (p.X == Int32.MaxValue)
                            {
                                values[e.Key] = r + 1;
                            }
                            else
                            {
                                values[e.Key] = ITable[r, p.X];
                            }
                        }
                        else
                        {
                            values[e.Key] = ITable[r, p.X, p.Y];
                        }
                    }
                    else if (e.Value is System.Collections.ArrayList)
                    {
                        System.Collections.ArrayList al = e.Value as System.Collections.ArrayList;
                        // Wildcard keys receive a list with one value per matching sub-column, in
                        // column order.
                        values[e.Key] = new System.Collections.ArrayList();
                        for (int i = 0; i < al.Count; i++)
                        {
                            System.Drawing.Point p = (System.Drawing.Point)al[i];
                            ((System.Collections.ArrayList)(values[e.Key])).Add(ITable[r, p.X, p.Y]);
                        }
                    }
                }

                // A passing row that is selected means a selected row stays in view.
                if (TableFilter.Result(values))
                {
                    if (IsSelected(r))
                    {
                        SelectedRowShowing = true;
                    }
                    resultRows.Enqueue(r);
                }
            }
            // Queue order is table order, so the new display order is ascending.
            _displayRowOrder = new int[resultRows.Count];
            resultRows.CopyTo(_displayRowOrder, 0);
            rowOrderChanged();
            AdjustScrollbars();
            ensureVisible();
            Redraw();
            DoDirty();
            handleEnables();
        }

        /// <summary>
        /// Dispatches toolbar buttons and refreshes the toolbar enables after each one.
        /// </summary>
        private void toolBar1_ButtonClick(object sender,
            ToolBarButtonClickEventArgs e)
        {
            if (e.Button == tbCopy)
            {
                doCopy();
            }
            else if (e.Button == tbExport)
            {
                doExport();
            }
            else if (e.Button == tbColumnChooser)
            {
                ShowColumnChooser();
            }
            else if (e.Button == tbScatterPlot)
            {
                ScatterPlotForm f = new ScatterPlotForm(this);
                f.Show();
            }
            else if (e.Button == tbSort)
            {
                doSort();
            }
            else if (e.Button == tbSortDown)
            {
                SortByColumn(GetSelectedColumn(), true);
            }
            else if (e.Button == tbSortUp)
            {
                SortByColumn(GetSelectedColumn(), false);
            }
            else if (e.Button == tbMoveDown)
            {
                // If no selected row is displayed, the anchor restarts at -1 so the first step
                // lands on display position 0.
                if (!SelectedRowShowing)
                {
                    _lastSelectedDisplayRow = -1;
                }
                SelectedRowShowing = true;
                _lastSelectedDisplayRow++;
                if (_lastSelectedDisplayRow >= _displayRowOrder.Length)
                {
                        _lastSelectedDisplayRow = _displayRowOrder.Length - 1;
                }
                if (_lastSelectedDisplayRow < _displayRowOrder.Length)
                {
                    ClearSelected(false);
                    _rowSelected[_displayRowOrder[_lastSelectedDisplayRow]] = true;
                    Console.WriteLine("Begin down key");
                    DateTime t = DateTime.Now;
                    SelectedRowIndex = _displayRowOrder[_lastSelectedDisplayRow];
                    Console.WriteLine("End down key.  Time:" + DateTime.Now.Subtract(t).TotalMilliseconds);
                    ensureVisible();
                    Invalidate(true);
                }
            }
            else if (e.Button == tbMoveUp)
            {
                // If no selected row is displayed, Up starts at the first row.
                _lastSelectedDisplayRow--;
                if (!SelectedRowShowing)
                {
                    _lastSelectedDisplayRow = 0;
                }
                SelectedRowShowing = true;
 
                if (_lastSelectedDisplayRow < 0)
                {
                    _lastSelectedDisplayRow = 0;
                }
                if (_lastSelectedDisplayRow < _displayRowOrder.Length)
                {
                    ClearSelected(false);
                    _rowSelected[_displayRowOrder[_lastSelectedDisplayRow]] = true;
                    SelectedRowIndex = _displayRowOrder[_lastSelectedDisplayRow];
                    ensureVisible();
                    Invalidate(true);
                }
            }
            else if (e.Button == tbFilter)
            {
                doFilter();
            }
            else if (e.Button == tbClearFilter)
            {
                // Clearing the filter and rerunning it shows every row again.
                TableFilter.Clear();
                RunFilter();
            }
            else if (e.Button == tbSelectAll)
            {
                doSelectAll();
            }
            else if (e.Button == tbBoxPlot)
            {


                BoxPlotForm f = new BoxPlotForm(this);
                f.Show();
            }
            handleEnables();
        }

        /// <summary>
        /// Selects every displayed row, or deselects them all if every one was already selected.
        /// Rows hidden by the filter keep their flags, and the anchor moves to the last displayed
        /// row.
        /// </summary>
        public void doSelectAll()
        {
            if (InvokeRequired)
            {
                Invoke(new FormProgressWithThread.Updater(doSelectAll));
                return;
            }
            bool selectOrToggle = true;
            for (int i = 0; i < _displayRowOrder.Length; i++)
            {
                int idx = _displayRowOrder[i];
                if (!_rowSelected[idx])
                {
                    _rowSelected[idx] = true;
                    selectOrToggle = false;
                }
            }
            if (selectOrToggle)
            {
                for (int i = 0; i < _displayRowOrder.Length; i++)
                {
                    _rowSelected[_displayRowOrder[i]] = false;
                }
            }
            _lastSelectedDisplayRow = _displayRowOrder.Length - 1;
            SelectedRowShowing = true;
            selectionChanged();
            updateStatusBar();
            Invalidate(true);
        }

        /// <summary>
        /// Copies the displayed data as tab-separated text with CRLF line ends, header line first.
        /// If any displayed row is selected only selected rows are copied, and if any displayed
        /// column is selected only selected columns are; a selected parent brings all its
        /// sub-columns. Sub-column headers are written as parent.sub. The clipboard is set once
        /// after the header line and again with the full text.
        /// </summary>
        public void doCopy()
        {
            if (InvokeRequired)
            {
                Invoke(new FormProgressWithThread.Updater(doCopy));
                return;
            }

            bool anySelected = areAnyDisplayedRowsSelected();
            bool anyColSelected = areAnyDisplayedColumnsSelected();

            ArrayList selectedCols = new ArrayList();

            StringBuilder clipboardBuilder = new StringBuilder();
            bool needDel = false;
            foreach (int c in DisplayColumnOrder)
            {
                IColumn col = ITable.GetColumn(c);
                if (col.HasSubColumns)
                {
                    foreach (int i in DisplaySubColumnOrder[c])
                    {
                        if (!anyColSelected || col.Selected || col.SubColumns[i].Selected)
                        {
                            if (needDel)
                            {
                                clipboardBuilder.Append("\t");
                            }
                            clipboardBuilder.Append(col.ToString());
                            clipboardBuilder.Append(".");
                            clipboardBuilder.Append(col.SubColumns[i].ToString());
                            needDel = true;
                        }
                    }
                }
                else if (!anyColSelected || col.Selected)
                {
                    if (needDel)
                    {
                        clipboardBuilder.Append("\t");
                    }
                    clipboardBuilder.Append(col.ToString());
                    needDel = true;
                }
            }
            clipboardBuilder.Append("\r\n");
            CopyToClipboard(clipboardBuilder.ToString());
            foreach (int r in _displayRowOrder)
            {
                needDel = false;
                if (!anySelected || _rowSelected[r])
                {
                    foreach (int c in DisplayColumnOrder)
                    {
                        IColumn col = ITable.GetColumn(c);
                        if (col.HasSubColumns)
                        {
                            foreach (int i in DisplaySubColumnOrder[c])
                            {
                                if (!anyColSelected || col.Selected || col.SubColumns[i].Selected)
                                {
                                    if (needDel)
                                    {
                                        clipboardBuilder.Append("\t");
                                    }
                                    needDel = true;
                                    clipboardBuilder.Append(_ITable.GetDataStr(r, c, i));
                                }
                            }
                        }
                        else if (!anyColSelected || col.Selected)
                        {
                            if (needDel)
                            {
                                clipboardBuilder.Append("\t");
                            }
                            needDel = true;
                            clipboardBuilder.Append(_ITable.GetDataStr(r, c, -1));
                        }
                    }
                    clipboardBuilder.Append("\r\n");
                }
            }
            CopyToClipboard(clipboardBuilder.ToString());
        }

        /// <summary>
        /// Puts the text on the clipboard so that it stays after the application exits, retrying
        /// twice at 100 ms intervals; a failure is reported in a message box.
        /// </summary>
        private static void CopyToClipboard(string s)
        {
            try
            {
                System.Windows.Forms.Clipboard.SetDataObject(s, true, 2, 100);
            }
            catch (Exception exc)
            {
                MessageBox.Show("Copy to clipboard failed " + exc);
            }
        }

        /// <summary>
        /// Applies up to three keys from the sort dialog in reverse order, slot 2 first and slot 0
        /// last, so slot 0 sets the final order. Earlier keys decide ties only where the sort keeps
        /// the existing order of equal values, which the string sort's suffix guarantees. Pre-sort
        /// checks are off for these passes.
        /// </summary>
        private void doSort()
        {
            if (sortDlg == null)
            {
                sortDlg = new SortByDlg(this);
            }
            else
            {
                sortDlg.ReloadColumnNames();
            }
            if (sortDlg.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            if (sortDlg[2] != null && sortDlg[2].Column != null)
            {
                SortByColumn(sortDlg[2].Column, sortDlg.SortDown(2), false);
            }
            if (sortDlg[1] != null && sortDlg[1].Column != null)
            {
                SortByColumn(sortDlg[1].Column, sortDlg.SortDown(1), false);
            }
            if (sortDlg[0] != null && sortDlg[0].Column != null)
            {
                SortByColumn(sortDlg[0].Column, sortDlg.SortDown(0), false);
            }
            rowOrderChanged();
            DoDirty();
        }

        /// <summary>
        /// True when none of the given columns is a sub-column, and also true for an empty array.
        /// </summary>
        private bool allParentColumns(IColumn[] cols)
        {
            foreach (IColumn c in cols)
            {
                if (c.ParentColumn != null)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Enables toolbar buttons from the current state. Per-column sorting needs exactly one
        /// selected column that is not a parent, copy and export need displayed rows, and Clear
        /// Filter needs an active filter or at least one hidden row.
        /// </summary>
        private void handleEnables()
        {
            if (_ITable == null)
            {
                return;
            }
            if (InvokeRequired)
            {
                Invoke(new FormProgressWithThread.Updater(handleEnables));
                return;
            }
            IColumn[] cols = GetSelectedColumns();
            allParentColumns(cols);
            bool oneColSelected = cols.Length == 1;
            bool colSelectedCanSort = oneColSelected && !(cols[0].Type == TableColumnType.PARENT);
            bool displayRowsExist = NumDisplayRows > 0;
            bool thereIsTableData = ITable.NumRows > 0;
            bool thereAreColumns = ITable.NumCols > 0;
            tbColumnChooser.Enabled = thereAreColumns;
            tbCopy.Enabled = displayRowsExist && _rowSelected.Length > 0;
            tbExport.Enabled = displayRowsExist;
            tbSort.Enabled = thereIsTableData && thereAreColumns;
            tbSortDown.Enabled = colSelectedCanSort;
            tbSortUp.Enabled = colSelectedCanSort;
            tbMoveDown.Enabled = displayRowsExist;
            tbMoveUp.Enabled = displayRowsExist;
            tbScatterPlot.Enabled = thereIsTableData;
            tbBoxPlot.Enabled = thereIsTableData;
            tbColumnChooser.Enabled = thereAreColumns;
            tbFilter.Enabled = thereIsTableData;
            tbClearFilter.Enabled = TableFilter.FilterActive() || !(NumDisplayRows == ITable.NumRows);
        }
        /// <summary>
        /// Hands the row menu's popup to the markings, which fill the menu, unless marking is
        /// disabled.
        /// </summary>
        private void contextMenuMarkRow_Popup(object sender, System.EventArgs e)
        {
            if (!_enableMarking)
            {
                return;
            }
            if (sender is ContextMenu)
            {
                ContextMenu s = sender as ContextMenu;
                TheMarkings.contextMenu1_Popup(s, e);
            }
        }

        /// <summary>
        /// Setting a menu hooks its Popup to the marking handler and makes it the body's row menu;
        /// null is ignored.
        /// </summary>
        public ContextMenu TableContextMenu
        {
            get
            {
                return contextMenuMarkRow;
            }
            set
            {
                if (value == null)
                {
                    return;
                }
                value.Popup += new System.EventHandler(this.contextMenuMarkRow_Popup);
                contextMenuMarkRow = value;
            }
        }

        /// <summary>
        /// Menu shown over the header area.
        /// </summary>
        public ContextMenu HeaderContextMenu
        {
            get
            {
                return contextMenu1;
            }
        }

        #region export code
        /// <summary>
        /// Only displayed rows count; selected rows hidden by a filter do not.
        /// </summary>
        private bool areAnyDisplayedRowsSelected()
        {
            foreach (int r in _displayRowOrder)
            {
                if (_rowSelected[r])
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A displayed column counts if it is selected or if any of its listed sub-columns is.
        /// </summary>
        private bool areAnyDisplayedColumnsSelected()
        {
            foreach (int c in DisplayColumnOrder)
            {
                IColumn col = ITable.GetColumn(c);
                if (col.Selected)
                {
                    return true;
                }
                if (col.HasSubColumns)
                {
                    for (int i = 0; i < DisplaySubColumnOrder[c].Count; i++)
                    {
                        int ti = DisplaySubColumnOrder[c][i];
                        IColumn scol = col.SubColumns[ti];
                        if (scol.Selected)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Writes the displayed data, with its schema, to an XML DataSet file. If any rows or
        /// columns are selected, the user chooses between the selection (No), the whole display
        /// (Yes) and Cancel, which returns false. A -1 placed before the row indices makes the
        /// first pass add and count the DataTable columns; later passes fill rows of that many raw
        /// typed cell values.
        /// </summary>
        private bool doXmlExport(string filename)
        {
            bool exportSelected = areAnyDisplayedRowsSelected();
            bool exportSelectedColumns = areAnyDisplayedColumnsSelected();

            if (exportSelected || exportSelectedColumns)
            {
                DialogResult res
                    = MessageBox.Show("Currently, only the selected rows and columns will be exported. " +
                                      "Would you prefer to Export the entire table?",
                                      "Exporting Data", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                if (res == DialogResult.Cancel)
                {
                    return false;
                }
                if (res == DialogResult.Yes)
                {
                    exportSelected = false;
                    exportSelectedColumns = false;
                }
            }
            FileInfo f = new FileInfo(filename);
            // The DataTable is named after the full file path.
            DataTable tb = new DataTable(f.ToString());
            int numcols = 0;
            object[] row = null;
            // Position 0 holds -1 for the header pass; positions 1 onward hold the displayed rows
            // in order.
            int[] displays = new int[_displayRowOrder.Length + 1];
            displays[0] = -1;
            for (int i = 0; i < _displayRowOrder.Length; i++)
            {
                displays[i + 1] = _displayRowOrder[i];
            }
            foreach (int r in displays)
            {
                if (!exportSelected || r == -1 || _rowSelected[r])
                {
                    int currow = 0;
                    if (r > -1)
                    {
                        // row is allocated only for data passes, sized from the column count found
                        // in the header pass.
                        row = new object[numcols];
                    }
                    for (int j = 0; j < DisplayColumnOrder.Length; j++)
                    {
                        int c = DisplayColumnOrder[j];
                        IColumn col = ITable.GetColumn(c);
                        if (col.HasSubColumns)
                        {
                            for (int k = 0; k < DisplaySubColumnOrder[c].Count; k++)
                            {
                                int i = DisplaySubColumnOrder[c][k];
                                if (!exportSelectedColumns || col.Selected || col.SubColumns[i].Selected)
                                {
                                    if (r < 0)
                                    {
                                        tb.Columns.Add(col.ToString() + "." + col.SubColumns[i].ToString());
                                        numcols++;
                                    }
                                    else
                                    {
                                        row[currow++] = ITable[r, c, i];
                                    }
                                }
                            }
                        }
                        else if (!exportSelectedColumns || col.Selected)
                        {
                            if (r < 0)
                            {
                                tb.Columns.Add(col.ToString());
                                numcols++;
                            }
                            else
                            {
                                row[currow++] = ITable[r, c];
                            }
                        }
                    }
                    if (r > -1)
                    {
                        tb.Rows.Add(row);
                    }
                }
            }
            DataSet ds = new DataSet("Table");
            ds.Tables.Add(tb);
            ds.WriteXml(filename, XmlWriteMode.WriteSchema);
            return true;
        }

        /// <summary>
        /// Writes the header and rows as delimited text with CRLF line ends, using the same -1
        /// header pass and selection prompt as the XML export. Headers use the column label when
        /// present, otherwise its name, with parent.sub for sub-columns. Null INT and FLOAT values,
        /// stored as their MinValue, are written as a single space. A field containing the
        /// delimiter is wrapped in double quotes, so a,b becomes "a,b" in CSV.
        /// </summary>
        private bool doDelimitedExport(string filename, char delimiter)
        {
            bool exportSelected = areAnyDisplayedRowsSelected();
            bool exportSelectedColumns = areAnyDisplayedColumnsSelected();

            if (exportSelected || exportSelectedColumns)
            {
                DialogResult res
                    = MessageBox.Show("Currently, only the selected rows and columns will be exported. " +
                                      "Would you prefer to Export the entire table?",
                                      "Exporting Data", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                if (res == DialogResult.Cancel)
                {
                    return false;
                }
                if (res == DialogResult.Yes)
                {
                    exportSelected = false;
                    exportSelectedColumns = false;
                }
            }

            ArrayList currentRow = new ArrayList();
            int[] displays = new int[_displayRowOrder.Length + 1];
            int idx = 0;
            displays[idx++] = -1;

            foreach (int r in _displayRowOrder)
            {
                displays[idx++] = r;
            }
            // Progress is reported about every 1% of lines. For example, 250 lines give a step of
            // 2, while fewer than 100 lines give a step of 1 and report every line.
            int onePercentRows = displays.Length / 100;
            if (onePercentRows < 1)
            {
                onePercentRows = 1;
            }
            try
            {
                using (StreamWriter sw = new StreamWriter(filename, false))
                {
                    int timesprocessed = 0;
                    foreach (int r in displays)
                    {
                        if (!exportSelected || r == -1 || _rowSelected[r])
                        {
                            timesprocessed++;
                            if (timesprocessed % onePercentRows == 0)
                            {
                                ShowProgress((int)(100 * timesprocessed / displays.Length));
                            }

                            for (int j = 0; j < DisplayColumnOrder.Length; j++)
                            {
                                int c = DisplayColumnOrder[j];
                                IColumn col = ITable.GetColumn(c);
                                if (col.HasSubColumns)
                                {
                                    for (int k = 0; k < DisplaySubColumnOrder[c].Count; k++)
                                    {
                                        int i = DisplaySubColumnOrder[c][k];
                                        if (!exportSelectedColumns || col.Selected || col.SubColumns[i].Selected)
                                        {
                                            if (r < 0)
                                            {
                                                if (col.Label == null || col.Label.Length < 1)
                                                {
                                                    currentRow.Add(col.ToString() + '.' + col.SubColumns[i].Name);
                                                }
                                                else
                                                {
                                                    currentRow.Add(col.Label + '.' + col.SubColumns[i].Name);
                                                }
                                            }
                                            else if (col.SubColumns[i].Type == TableColumnType.STRING)
                                            {
                                                currentRow.Add(ITable[r, c, i].ToString());
                                            }
                                            else if (col.SubColumns[i].Type == TableColumnType.FLOAT)
                                            {
                                                float f = Convert.ToSingle(ITable[r, c, i]);
                                                if (Single.MinValue == f)
                                                {
                                                    currentRow.Add(" ");
                                                }
                                                else
                                                {
                                                    currentRow.Add(f.ToString());
                                                }
                                            }
                                            else if (col.SubColumns[i].Type == TableColumnType.INT)
                                            {
                                                int v = Convert.ToInt32(ITable[r, c, i]);
                                                if (Int32.MinValue == v)
                                                {
                                                    currentRow.Add(" ");
                                                }
                                                else
                                                {
                                                    currentRow.Add(v.ToString());
                                                }
                                            }
                                            else if (col.SubColumns[i].Type == TableColumnType.DATE)
                                            {
                                                currentRow.Add((Convert.ToDateTime(ITable[r, c, i])).ToString());
                                            }
                                        }
                                    }
                                }
                                else if (!exportSelectedColumns || col.Selected)
                                {
                                    if (r < 0)
                                    {
                                        if (col.Label == null || col.Label.Length < 1)
                                        {
                                            currentRow.Add(col.ToString());
                                        }
                                        else
                                        {
                                            currentRow.Add(col.Label);
                                        }
                                    }
                                    else if (col.Type == TableColumnType.STRING)
                                    {
                                        currentRow.Add(ITable[r, c].ToString());
                                    }
                                    else if (col.Type == TableColumnType.FLOAT)
                                    {
                                        float f = Convert.ToSingle(ITable[r, c]);
                                        if (Single.MinValue == f)
                                        {
                                            currentRow.Add(" ");
                                        }
                                        else
                                        {
                                            currentRow.Add(f.ToString());
                                        }
                                    }
                                    else if (col.Type == TableColumnType.INT)
                                    {
                                        int v = Convert.ToInt32(ITable[r, c]);
                                        if (Int32.MinValue == v)
                                        {
                                            currentRow.Add(" ");
                                        }
                                        else
                                        {
                                            currentRow.Add(v.ToString());
                                        }
                                    }
                                    else if (col.Type == TableColumnType.DATE)
                                    {
                                        currentRow.Add((Convert.ToDateTime(ITable[r, c])).ToString());
                                    }
                                }
                            }
                            // Fields are joined with the delimiter, and only fields that contain
                            // it are quoted.
                            bool first = true;
                            foreach (string s in currentRow)
                            {
                                if (!first)
                                {
                                    sw.Write(delimiter);
                                }
                                if (s.IndexOf(delimiter) >= 0)
                                {
                                    sw.Write("\"" + s + "\"");
                                }
                                else
                                {
                                    sw.Write(s);
                                }
                                first = false;
                            }
                            sw.Write("\r\n");
                            currentRow.Clear();
                        }

                    }
                    sw.Close();
                }
            }
            finally
            {
                // The progress panel is hidden even if writing fails.
                ShowProgress(-1);
            }
            return true;
        }
        /// <summary>
        /// Asks for a file and picks the format by extension: .csv uses commas, .xml goes to the
        /// XML export, and anything else is tab-delimited. After a successful export it offers to
        /// open the file through the shell. The wait cursor is restored even on failure.
        /// </summary>
        private void doExport()
        {
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.FileName = Name;
            sfd.DefaultExt = "*.txt";
            sfd.Filter = "Tab Delimited (*.txt)|*.txt|Data file (*.csv)|*.csv|All files (*.*)|*.*";
            if (sfd.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            FileInfo fi = new FileInfo(sfd.FileName);
            char delimiter = itemDelimiter;
            bool success = false;
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                if (fi.Extension.ToUpper().Equals(".CSV"))
                {
                    delimiter = ',';
                }
                else if (fi.Extension.ToUpper().Equals(".XML"))
                {
                    success = doXmlExport(sfd.FileName);
                    if (!success)
                    {
                        return;
                    }
                    else if (
                        MessageBox.Show("Would you like to view this File?", "", MessageBoxButtons.YesNo)
                        == DialogResult.Yes)
                    {
                        System.Diagnostics.Process.Start(sfd.FileName);
                    }
                    return;
                }
                success = doDelimitedExport(sfd.FileName, delimiter);
                if (!success)
                {
                    return;
                }
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
            if (
                MessageBox.Show("Would you like to view this File?", "", MessageBoxButtons.YesNo)
                == DialogResult.Yes)
            {
                System.Diagnostics.Process.Start(sfd.FileName);
            }
        }
        #endregion

        #region multiple video markings
        /// <summary>
        /// Marks a row using the colour's name as the mark name, creating the mark the first time
        /// that colour is used.
        /// </summary>
        public void MarkRow(int rowindex, Color color)
        {
            if (!TheMarkings.DoesMarkNameExist(color.Name))
            {
                TheMarkings.AddMark(color.Name, color);
            }
            TheMarkings.MarkRow(rowindex, color.Name);
            DoDirty();
        }

        /// <summary>
        /// Removes a row's mark without raising the dirty event or repainting.
        /// </summary>
        public void ClearRowMark(int rowindex)
        {
            TheMarkings.RemoveMarkOnRow(rowindex);
        }
        #endregion

        #region ITableEventObserver functionality
        /// <summary>
        /// Publishes the current single row, then the full selection, to listeners.
        /// </summary>
        private void selectionChanged()
        {
            if (SelectedRowIndexChangedEvent != null)
            {
                SelectedRowIndexChangedEvent(_selectedRowIndex);
            }
            if (SelectionEvent != null)
            {
                SelectionEvent(this, SelectedRowIndices);
            }
            updateStatusBar();
        }

        /// <summary>
        /// Publishes the new display order to other observers, then marks the table dirty.
        /// </summary>
        private void rowOrderChanged()
        {
            if (RowOrderEvent != null)
            {
                RowOrderEvent(this, _displayRowOrder);
            }
            DoDirty();
        }

        #region implementation of ITableEventObserver
        /// <summary>
        /// Moves this control from its old dispatcher to the new one; the value must not be null.
        /// </summary>
        public EventDispatcher EventDispatcher
        {
            get
            {
                return _dispatcher;
            }
            set
            {
                if (_dispatcher != null)
                {
                    _dispatcher.Remove(this);
                }
                _dispatcher = value;
                _dispatcher.Add(this);
            }
        }

        /// <summary>
        /// A state of true means valid; the column stores the inverse as its invalid flag. This
        /// overload neither repaints nor marks the table dirty.
        /// </summary>
        public void SetValidationStateInRowForColumn(int rowIndex, int colIndex, int subColIndex, bool state)
        {
            ITable.GetColumn(colIndex, subColIndex).SetRowInvalidState(rowIndex, !state);
        }

        /// <summary>
        /// Top-level variant; it repaints and marks the table dirty through updateAfterChange.
        /// </summary>
        public void SetValidationStateInRowForColumn(int rowIndex, int colIndex, bool state)
        {
            ITable.GetColumn(colIndex).SetRowInvalidState(rowIndex, !state);
            updateAfterChange();
        }

        /// <summary>
        /// Invalidate is marshalled when called off the UI thread, while DoDirty runs on the
        /// calling thread.
        /// </summary>
        private void updateAfterChange()
        {
            if (InvokeRequired)
            {
                Invoke(new BoolMethod(Invalidate), new object[] { true });
            }
            else
                Invalidate(true);
            DoDirty();
        }

        /// <summary>
        /// Flags every row of the column as invalid, which paints those cells red.
        /// </summary>
        public void InvalidateEntireColumn(int colIndex)
        {
            ITable.GetColumn(colIndex).SetInvalidStateForEntireColumn(ITable.NumRows, true);
            Invalidate(true);
            DoDirty();
        }

        public event CalculateHandler CalculateClicked;

        /// <summary>
        /// Receives a selection from another observer and replaces all flags with the given rows,
        /// ignoring out-of-range ones. A single row becomes current and is scrolled into view.
        /// SelectedRowIndexChangedEvent is raised, but SelectionEvent is not.
        /// </summary>
        public void SelectionStateChanged(ITableEventObserver orignator, int[] selectedRowIndices)
        {
            if (_rowSelected.Length != _ITable.NumRows)
            {
                AdjustRowSelected();
            }
            for (int i = 0; i < _rowSelected.Length; i++)
            {
                _rowSelected[i] = false;
            }
            foreach (int idx in selectedRowIndices)
            {
                if (idx >= 0 && idx < _rowSelected.Length)
                {
                    _rowSelected[idx] = true;
                }
            }
            if (selectedRowIndices.Length == 1)
            {
                _selectedRowIndex = selectedRowIndices[0];
                for (int i = 0; i < _displayRowOrder.Length; i++)
                {
                    if (_displayRowOrder[i] == _selectedRowIndex)
                    {
                        _lastSelectedDisplayRow = i;
                        break;
                    }
                }
                ensureVisible();
            }
            if (SelectedRowIndexChangedEvent != null)
            {
                SelectedRowIndexChangedEvent(_selectedRowIndex);
            }
            TablePanel.Invalidate();
            updateStatusBar();
        }

        /// <summary>
        /// Adopts the mark tables sent by another observer and enables marking.
        /// </summary>
        public void MarkColorsChanged(ITableEventObserver orignator,
            System.Collections.Hashtable markedRows, System.Collections.Hashtable markColors)
        {
            EnableMarking = true;
            this.EventDispatcher.TheMarkings.ListOfMarks = markColors;
            this.EventDispatcher.TheMarkings.MarkedRows = markedRows;
            TablePanel.Invalidate();
            updateStatusBar();
        }

        /// <summary>
        /// Adopts the given array as the display order without copying it.
        /// </summary>
        public void RowOrderChanged(ITableEventObserver orignator, int[] newRowOrder)
        {
            _displayRowOrder = newRowOrder;
            AdjustScrollbars();
            TablePanel.Invalidate();
            handleEnables();
            updateStatusBar();
        }

        public void ColumnOrderChanged(ITableEventObserver orignator, int[] newColumnOrder)
        {
        }

        public event SelectionStateChangedHandler SelectionEvent;
        public event MarkColorsChangedHandler MarkEvent;
        public event RowOrderChangedHandler RowOrderEvent;
        public event ColumnOrderChangedHandler ColOrderEvent;

        /// <summary>
        /// Stores the dispatcher passed in; it is kept separate from _dispatcher.
        /// </summary>
        public void ObserverAddedToDispatcher(object dispatcher)
        {
            evDispatcher = dispatcher as EventDispatcher;
        }

        public void ObserverRemovedFromDispatcher(object dispatcher)
        {
            evDispatcher = null;
        }
        #endregion
        #endregion

        /// <summary>
        /// Fills columnStatsVec through ColumnStats, run by FormProgressWithThread, then opens the
        /// statistics dialog on that vector. Errors are reported through ErrorReport.
        /// </summary>
        private void miColumnStats_Click(object sender, EventArgs e)
        {

            try
            {
                // One slot per displayed row.
                columnStatsVec = new float[_displayRowOrder.Length];

                FormProgressWithThread fpwt =
                    new FormProgressWithThread(new FormProgressWithThread.WorkingThreadMethod(this.ColumnStats), new object[0]);
                fpwt.Start();
                StatsDlg sd = new StatsDlg(columnStatsVec, _lastColSelected.ToString());
                sd.Text = "Column Statistics for " + _lastColSelected.ToString();
                sd.Show();
                columnStatsVec = null;
            }
            catch (Exception exc)
            {
                new ErrorReport(exc, "Unable to start statistics");
            }
        }

        /// <summary>
        /// Copies the anchor column's values, in display order, into columnStatsVec as floats,
        /// updating progress about every tenth of the rows. For example, 250 displayed rows give a
        /// step of 25. An abort request throws, and the error is reported through ErrorReport.
        /// </summary>
        public void ColumnStats(FormProgressWithThread fpwt, object[] items)
        {
            System.Threading.Thread.Sleep(100);
            if (_lastColSelected != null)
            {
                try
                {
                    fpwt.UpdateProgress(0, "Calculating column stats...");
                    int pixelBuffer = _displayRowOrder.Length / 10;
                    if (pixelBuffer < 1)
                    {
                        pixelBuffer = 1;
                    }
                    int numDisplayRows = _displayRowOrder.Length;

                    if (_lastColSelected.ParentColumn != null)
                    {
                        int idx = _lastColSelected.ColIndex;
                        int idx2 = _lastColSelected.SubColIndex;
                        int z = 0;
                        foreach (int order in _displayRowOrder)
                        {
                            if (z % pixelBuffer == 0)
                            {
                                fpwt.UpdateProgress(100 * z / numDisplayRows);
                                fpwt.UpdateGui();
                            }
                            if (fpwt.Abort)
                            {
                                throw new Exception("Aborted by user");
                            }
                            // FLOAT cells are unboxed directly; other types go through
                            // Convert.ToSingle.
                            if (_lastColSelected.Type == TableColumnType.FLOAT)
                            {
                                columnStatsVec[z++] = (float)_ITable[order, idx, idx2];
                            }
                            else
                            {
                                columnStatsVec[z++] = Convert.ToSingle(_ITable[order, idx, idx2]);
                            }
                        }
                    }
                    else
                    {
                        int idx = _lastColSelected.ColIndex;
                        int z = 0;
                        foreach (int order in _displayRowOrder)
                        {
                            if (z % pixelBuffer == 0)
                            {
                                fpwt.UpdateProgress(100 * z / numDisplayRows);
                                System.Windows.Forms.Application.DoEvents();
                            }
                            if (fpwt.Abort)
                            {
                                throw new Exception("Aborted by user");
                            }
                            if (_lastColSelected.Type == TableColumnType.FLOAT)
                            {
                                columnStatsVec[z++] = (float)_ITable[order, idx];
                            }
                            else
                            {
                                columnStatsVec[z++] = Convert.ToSingle(_ITable[order, idx]);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    new ErrorReport(e, "Unable to calculate");
                }
            }
        }

        /// <summary>
        /// Replaces the filter with one that keeps only the selected displayed rows, and applies it
        /// at once. The filter text lists their 1-based numbers in ascending order, so selected
        /// rows 0 and 4 give "[(Index = ,1,5, )]". Unselected rows drop out of the display, and any
        /// sort is lost.
        /// </summary>
        public void FilterSelected()
        {
            if (InvokeRequired)
            {
                Invoke(new FormProgressWithThread.Updater(FilterSelected));
                return;
            }
            TableFilter.Clear();
            TableFilter.InvertResult = false;
            ArrayList rows = new ArrayList();
            foreach (int r in _displayRowOrder)
            {
                rows.Add(r);
            }
            rows.Sort();
            StringBuilder sb = new StringBuilder("[(Index = ,");
            System.Collections.Generic.List<int> results = new System.Collections.Generic.List<int>();
            for (int i = 0; i < rows.Count; i++)
            {
                int curRow = (int)rows[i];
                if (_rowSelected[curRow])
                {
                    results.Add(curRow);
                    sb.Append((1 + curRow).ToString());
                    sb.Append(",");
                }
            }
            sb.Append(" )]");
            _filterForm.Filter.Text = sb.ToString();
            _displayRowOrder = results.ToArray();
            rowOrderChanged();
            AdjustScrollbars();
            ensureVisible();
            Redraw();
            DoDirty();
            handleEnables(); 
        }
        
        #endregion

        #region events
        /// <summary>
        /// Selects every displayed row that carries the named mark, or every marked displayed row
        /// for &lt;All&gt;. The first match in the hashtable's enumeration becomes the current row.
        /// Marked rows hidden by a filter stay unselected.
        /// </summary>
        public void SelectMarked(string markName)
        {
            Hashtable ht = _dispatcher.TheMarkings.MarkedRows;
            System.Collections.IDictionaryEnumerator e = ht.GetEnumerator();
            ClearSelected(false);
            while (e.MoveNext())
            {
                string s = e.Value as string;
                if (s.Equals(markName) || markName.Equals("<All>"))
                {
                    for (int i = 0; i < _displayRowOrder.Length; i++)
                    {
                        if (_displayRowOrder[i] == (int)e.Key)
                        {
                            _rowSelected[_displayRowOrder[i]] = true;
                            if (_selectedRowIndex == -1)
                            {
                                _selectedRowIndex = _displayRowOrder[i];
                            }
                            SelectedRowShowing = true;
                            break;
                        }
                    }
                }
            }
            selectionChanged();
            updateStatusBar();
        }

        /// <summary>
        /// Builds an OR filter with one Index = n term per row carrying the named mark, n being the
        /// 1-based row number, and runs it.
        /// </summary>
        public void FilterMarks(string markName)
        {
            Hashtable ht = _dispatcher.TheMarkings.MarkedRows;
            System.Collections.IDictionaryEnumerator e = ht.GetEnumerator();
            TableFilter.Clear();

            while (e.MoveNext())
            {
                string r = e.Value as string;
                if (r.Equals(markName))
                {
                    LogicNode ln = new LogicNode();
                    ln.Key = LogicNode.IndexKey;
                    ln.ComparisonSymbol = "=";
                    ln.ComparisonValue = ((int)e.Key + 1).ToString();
                    TableFilter.Add(ln);
                }
            }
            TableFilter.Action = LogicNode.LogicAction.OR;
            RunFilter();
        }

        /// <summary>
        /// Filter tree held by the filter form; RunFilter evaluates it.
        /// </summary>
        public LogicNode TableFilter
        {
            get
            {
                return _filterForm.Filter;
            }
        }

        // Resizes a status bar panel to fit its text.
        private void sizeStatusBarPanel(StatusBarPanel sbp)
        {
            // Measures the text with a throwaway bitmap's Graphics and adds 10 px; a result below
            // the panel's MinWidth is replaced by the whole status bar's width.
            using (Bitmap b = new Bitmap(_filterForm.Width, _filterForm.Height))
            {
                using (Graphics g = Graphics.FromImage(b))
                {
                    int newWidth = (int)g.MeasureString(sbp.Text, Font).Width + 10;
                    if (newWidth < sbp.MinWidth)
                    {
                        newWidth = sbp.Parent.Width;
                    }
                    sbp.Width = newWidth;
                }
            }
        }
        
        // resize the status bar panels
        private void updateStatusBar()
        {
            // The panels show Rows=, Sel= and Disp=; Sel counts flags for all table rows,
            // including hidden ones.
            if (ITable == null)
            {
                statusBarPanelRows.Text = "Rows=0";
            }
            else
            {
                statusBarPanelRows.Text = "Rows=" + ITable.NumRows;
            }
            sizeStatusBarPanel(statusBarPanelRows);

            int numsel = 0;
            foreach (bool b in _rowSelected)
            {
                if (b)
                    numsel++;
            }
            statusBarPanelSelected.Text = "Sel=" + numsel;
            sizeStatusBarPanel(statusBarPanelSelected);

            statusBarPanelDisplayed.Text = "Disp=" + NumDisplayRows;
            sizeStatusBarPanel(statusBarPanelDisplayed);

            sizeStatusBarPanel(statusBarPanelFilter);
        }

        private void filterSelectedMenu_Click(object sender, EventArgs e)
        {
            FilterSelected();
        }

        /// <summary>
        /// Replaced with a fresh array by AdjustRowSelected whenever the row count changes.
        /// </summary>
        public bool[] RowItalicized
        {
            get
            {
                return _rowItalicized;
            }
            set
            {
                _rowItalicized = value;
            }
        }

        /// <summary>
        /// Raises TableDirtyEvent synchronously on the calling thread.
        /// </summary>
        public void DoDirty()
        {
            if (tableDirtyHandler != null)
            {
                tableDirtyHandler();
            }
        }

        /// <summary>
        /// Opens the find dialog for the column the header menu was opened on.
        /// </summary>
        private void miFind_Click(object sender, EventArgs e)
        {
            FindDlg fd = new FindDlg(this, _lastColSelected);
            fd.ShowDialog();
        }
        #endregion

        #region DoubleBufferPanel
        /// <summary>
        /// Panel that paints with double buffering and treats arrow and paging keys as input, so
        /// KeyDown receives them.
        /// </summary>
        public class DoubleBufferPanel : Control
        {
            public DoubleBufferPanel()
            {
                SetStyle(ControlStyles.AllPaintingInWmPaint, true);
                SetStyle(ControlStyles.UserPaint, true);
                SetStyle(ControlStyles.DoubleBuffer, true);
            }
            /// <summary>
            /// Returning true for the arrows, Page Up, Page Down, Home and End stops these keys
            /// from moving focus to another control.
            /// </summary>
            protected override bool IsInputKey(Keys keyData)
            {
                switch (keyData)
                {
                    case Keys.Right:
                        return true;
                    case Keys.Left:
                        return true;
                    case Keys.Up:
                        return true;
                    case Keys.Down:
                        return true;
                }

                switch (keyData)
                {
                    case Keys.Next:
                        return true;
                    case Keys.Prior:
                        return true;
                    case Keys.End:
                        return true;
                    case Keys.Home:
                        return true;
                }

                return base.IsInputKey(keyData);
            }
        }
        #endregion

        #region progress-code
        /// <summary>
        /// Shows percent complete in the status bar; values below 0 or at least 100 hide the panel.
        /// Application.DoEvents lets the bar repaint during a long export.
        /// </summary>
        public void ShowProgress(int percentDone)
        {
            if (percentDone >= 100 || percentDone < 0)
            {
                statusBarPanelProgress.Text = "";
                statusBarPanelProgress.Width = 0;
                return;
            }

            statusBarPanelProgress.Width = 60;
            statusBarPanelProgress.Text = percentDone.ToString() + "% done";
            Application.DoEvents();
        }
        #endregion
        
        #region utils
        /// <summary>
        /// Publishes the new column order to observers.
        /// </summary>
        private void colOrderChanged()
        {
            if (ColOrderEvent != null)
            {
                ColOrderEvent(this, _displayColOrder);
            }
        }

        /// <summary>
        /// Null becomes Int32.MinValue, the value the export writes as a blank.
        /// </summary>
        private int GetIntDataByCol(int row, int col, int subCol)
        {
            object val = _ITable.GetDataByCol(row, col, subCol);
            if (val == null)
            {
                return Int32.MinValue;
            }
            return (int)Convert.ChangeType(val, typeof(int));
        }
        /// <summary>
        /// Encodes a date as a sortable count of seconds from 1990, treating every year as 366 days
        /// and adding the day of year and the time of day. Example: 1991, day 1, 00:00:00 gives
        /// 31622400 + 86400 = 31708800. Null becomes 0.
        /// </summary>
        private int GetDateDataAsIntByCol(int row, int col, int subCol)
        {
            object val = _ITable.GetDataByCol(row, col, subCol);
            if (val == null)
            {
                return 0;
            }
            DateTime dt = (System.DateTime)val;

            return (dt.Year - 1990) * 60 * 60 * 24 * 366 + dt.DayOfYear * 60 * 60 * 24
                + dt.Hour * 60 * 60 + dt.Minute * 60 + dt.Second;
        }

        /// <summary>
        /// Null becomes Single.MinValue; other values must be boxed floats.
        /// </summary>
        private float GetFloatDataByCol(int row, int col, int subCol)
        {
            object val = _ITable.GetDataByCol(row, col, subCol);
            if (val == null)
            {
                return Single.MinValue;
            }
            return (float)val;
        }

        /// <summary>
        /// Null becomes an empty string.
        /// </summary>
        private string GetStringDataByCol(int row, int col, int subCol)
        {
            object val = _ITable.GetDataByCol(row, col, subCol);
            if (val == null)
            {
                return "";
            }
            return (string)val;
        }

        /// <summary>
        /// Switches the column between the .NET short date format "d" and the general short
        /// date-time format "g"; the cache is then cleared so cells are reformatted.
        /// </summary>
        private void miDateFormat_Click(object sender, EventArgs e)
        {
            if (_lastColSelected == null)
            {
                return;
            }
            DateFormatDlg dlg = new DateFormatDlg();
            if (_lastColSelected.DateFormat == "d")
            {
                dlg.DateFormat = DateFormatDlg.DateFormatEnum.DateOnly;
            }
            else
            {
                dlg.DateFormat = DateFormatDlg.DateFormatEnum.DateAndTime;
            }
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                if (dlg.DateFormat == DateFormatDlg.DateFormatEnum.DateOnly)
                {
                    _lastColSelected.DateFormat = "d";
                }
                else
                {
                    _lastColSelected.DateFormat = "g";
                }
            }
            ClearHash();
            Redraw();
            DoDirty();
        }
        #endregion
        
        #region member-vars
        /// <summary>
        /// Height of the parent-header band in pixels.
        /// </summary>
        private int _parentColHeaderHeight = 25;
        /// <summary>
        /// Column whose value menu was last opened by a right-click.
        /// </summary>
        private IColumn _menuFieldColumn;
        /// <summary>
        /// Buffer shared by miColumnStats_Click and ColumnStats.
        /// </summary>
        private float[] columnStatsVec;
        private bool _dragging;
        /// <summary>
        /// Gates the row-marking menu.
        /// </summary>
        private bool _enableMarking = true;
        /// <summary>
        /// Dispatcher this control registered with in its constructor or through the
        /// EventDispatcher setter.
        /// </summary>
        private EventDispatcher _dispatcher;
        /// <summary>
        /// Dispatcher reported through ObserverAddedToDispatcher; cleared on removal.
        /// </summary>
        private EventDispatcher evDispatcher;
        #endregion
        
    }
}
