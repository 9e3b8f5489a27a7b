/*
 * A Windows Forms control that draws a tree top-down, with each parent centred over a row of its
 * children and joined to them by lines. Users can select leaves, make a branch active, delete
 * nodes from context menus, scroll and zoom. The nested Node class holds labels, state flags and
 * the rectangle where it was last drawn. Its recursive Draw spaces children using widths from the
 * control's CalculateWidth. The control caches tree width and height in Recalculate before sizing
 * the scroll bars. Mouse handlers hit-test against the rectangles stored by the most recent paint,
 * so what they match is what was last drawn.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace UIUtils
{

  public sealed class TreeControl : UserControl
  {
    /// <summary>
    /// One tree element: a branch, which may hold children, or a leaf. It also carries the display
    /// flags read by Draw and the hit rectangle written by Draw.
    /// </summary>
    public class Node
    {
      public string Label;
      public object Tag;
      public bool IsBranch = false;
      public bool IsActive = false;
      public bool IsHighlighted = false;
      public bool IsSelected = false;
      public string MouseOverLabel = null;
      internal TreeControl TreeControl;
      public Node Parent;
      /// <summary>
      /// Written at the end of Draw in unzoomed, already-scrolled coordinates and read by Inside;
      /// zero until the node has been drawn once.
      /// </summary>
      internal float x, y, Width, Height;

      public System.Collections.ArrayList Children = new ArrayList();

      public Node(TreeControl treectrl, string label, string mouseoverlabel, object tag, bool isbranch)
      {
        this.Label = label;
        this.Tag = tag;
        this.TreeControl = treectrl;
        this.IsBranch = isbranch;
        this.MouseOverLabel = mouseoverlabel;
      }

      public Node() { }

      public Node(string label) { this.Label = label; }

      public string Text { get { return Label; } set { Label = value; } }

      public ArrayList Nodes { get { return Children; } }

      /// <summary>
      /// Throws on a leaf. The child reuses its label as its mouse-over text, and EnsureVisible
      /// scrolls horizontally so the new child is in view.
      /// </summary>
      public Node AddChild(string label, object tag, bool isbranch)
      {
        if (!IsBranch)
          throw new Exception("Can't add a child if the node is not a branch");

        Node node = new Node(TreeControl, label, label, tag, isbranch);
        node.Parent = this;
        Children.Add(node);
        TreeControl.EnsureVisible(node);
        TreeControl.Invalidate();
        return node;
      }

      public bool Inside(int pointX, int pointY)
      {
        RectangleF r = new RectangleF(x, y, Width, Height);
        return r.Contains(pointX, pointY);
      }

      /// <summary>
      /// pointX and pointY are this node's centre; children are centred on a row VSpacing pixels
      /// lower.
      /// </summary>
      public void Draw(Graphics g, int pointX, int pointY)
      {
        StringFormat format = new StringFormat();
        format.Alignment = StringAlignment.Center;
        format.LineAlignment = StringAlignment.Center;

        // first measure width of this node and its children
        int[] childrenwidths = new int[Children.Count];
        int totalwidth = 0;
        if (Children.Count > 0)
        {
          int workingchild = 0;
          foreach (Node child in Children)
          {
            childrenwidths[workingchild] = TreeControl.CalculateWidth(child);
            totalwidth += childrenwidths[workingchild];
            workingchild++;
          }
          // Gaps go only between children: widths 30, 50 and 20 give a total of 100 + 2 * 12 =
          // 124.
          totalwidth += (Children.Count - 1) * Spacing;
        }

        // With pointX 200 and total 124 the row starts at 138, so child centres fall at 153, 205
        // and 252. Integer halving of odd widths can lose a pixel per child.
        int startingChildPosition = pointX - totalwidth / 2;
        for (int i = 0; i < Children.Count; i++)
        {
          startingChildPosition += childrenwidths[i] / 2;
          g.DrawLine(Pens.Black, pointX, pointY, startingChildPosition, pointY + VSpacing);
          startingChildPosition += childrenwidths[i] / 2 + Spacing;
        }
        // Children are drawn in a second pass after all the lines, and this node's box after both,
        // so the boxes cover the line ends.
        startingChildPosition = pointX - totalwidth / 2;
        for (int i = 0; i < Children.Count; i++)
        {
          startingChildPosition += childrenwidths[i] / 2;
          ((Node)Children[i]).Draw(g, startingChildPosition, pointY + VSpacing);
          startingChildPosition += childrenwidths[i] / 2 + Spacing;
        }

        // then draw the node itself
        SizeF size = g.MeasureString(Label, TreeControl.Font);
        // Padded 2 pixels on each side horizontally; the extra 4 of height all sits below the
        // text.
        RectangleF rect = new RectangleF(pointX - size.Width / 2 - 2, pointY - size.Height / 2, size.Width + 4, size.Height + 4);
        if (IsBranch)
          g.FillEllipse(Brushes.Linen, rect);
        else
          g.FillRectangle(IsSelected ? Brushes.Black : Brushes.LightGoldenrodYellow, rect);

        Color mainColor = TreeControl.ForeColor;
        if (IsSelected)
          mainColor = Color.White;

        using (Brush brush = new SolidBrush(mainColor))
          g.DrawString(Label, TreeControl.Font, brush, rect, format);

        // Pens.Black is a shared system pen and must not be disposed, so only the 2-pixel
        // highlight pen is disposed below.
        Pen pen = Pens.Black;
        if (IsHighlighted)
          pen = new Pen(Color.DarkBlue, 2);
        // An active branch keeps its violet outline even while highlighted.
        if (IsBranch)
          if (IsActive)
            using (Pen p = new Pen(Color.Violet, 2))
              g.DrawEllipse(p, rect);
          else
            g.DrawEllipse(pen, rect);
        else
          g.DrawRectangle(pen, rect.X, rect.Y, rect.Width, rect.Height);
        if (IsHighlighted)
          pen.Dispose();

        x = pointX - size.Width / 2 - 2;
        y = pointY - size.Height / 2 - 2;
        Width = size.Width + 4;
        Height = size.Height + 4;
      }
    }

    /// <summary>
    /// Spacing is the horizontal gap between siblings; VSpacing is the vertical distance between
    /// levels.
    /// </summary>
    private const int Spacing = 12;
    private const int VSpacing = 40;
    private System.ComponentModel.IContainer components;
    /// <summary>
    /// Hidden root labelled "and". Draw shows it only when it has two or more children; a single
    /// child is drawn as the top instead.
    /// </summary>
    private readonly Node _tree;
    /// <summary>
    /// Unzoomed tree size plus a 10-pixel margin, refreshed by Recalculate.
    /// </summary>
    private int _treeWidth, _treeHeight;
    private HScrollBar _hScrollBar1;
    private VScrollBar _vScrollBar1;
    private Panel _panel1;
    private Panel _vScrollPanel;
    private DoubleBufferPanel _drawingPanel;
    public ContextMenu ContextMenuNode;
    private MenuItem _miDeleteNode;
    public ContextMenu ContextMenuBranch;
    private MenuItem _miDeleteBranch;
    private ToolTip _toolTip1;
    private Node _activeBranch;
    private ContextMenu _contextMenuContent;
    private MenuItem _miFitToPage;
    private MenuItem _miDefaultZoom;
    private MenuItem _menuItem3;
    private MenuItem _miClear;
    /// <summary>
    /// Scales all drawing; mouse positions are divided by it to get tree coordinates.
    /// </summary>
    private float _zoomFactor = 1.0f;

    public delegate void NodeSelectedHandler(Node node);
    public event NodeSelectedHandler NodeSelected;
    public event NodeSelectedHandler BranchSelected;
    public event NodeSelectedHandler NodeDeleted;

    /// <summary>
    /// InitializeComponent must run before Recalculate, because CalculateWidth needs the control
    /// handle and AdjustScrollbars needs the scroll bars.
    /// </summary>
    public TreeControl()
    {
      CurrentNode = null;

      InitializeComponent();

      _tree = new Node(this, "and", null, null, true);
      Font = new Font(FontFamily.GenericSansSerif, 8);
      ActiveBranch = _tree;

      Recalculate();
    }

    /// <summary>
    /// The setter clears IsActive on every node reachable from the root, then flags the new value;
    /// null throws when value.IsActive is set.
    /// </summary>
    public Node ActiveBranch
    {
      get { return _activeBranch; }
      set
      {
        _activeBranch = value;
        foreach (Node node in AllNodes)
          node.IsActive = false;
        value.IsActive = true;
      }
    }

    public Node HeadNode
    {
      get { return _tree; }
    }

    /// <summary>
    /// Raises no event; the root itself stays in place.
    /// </summary>
    public void Clear()
    {
      _tree.Children.Clear();
      ActiveBranch = _tree;
      Redraw();
    }

    /// <summary>
    /// Last node found under the pointer in MouseMove. It is not reset when the pointer leaves, and
    /// it is the target of both delete menu items.
    /// </summary>
    public Node CurrentNode { get; private set; }

    /// <summary>
    /// Pre-order walk: a parent is listed before its children.
    /// </summary>
    private void getAllNodes(ArrayList list, Node node)
    {
      list.Add(node);
      foreach (Node child in node.Children)
        getAllNodes(list, child);
    }

    /// <summary>
    /// Builds a fresh list on every read, so callers iterate a snapshot.
    /// </summary>
    public ArrayList AllNodes
    {
      get
      {
        ArrayList allnodes = new ArrayList();
        getAllNodes(allnodes, _tree);
        return allnodes;
      }
    }

    /// <summary>
    /// Counts levels: a leaf at level L returns L + 1, so a root with leaf children gives 2 and a
    /// tree height of 40 * 2 + 10 = 90.
    /// </summary>
    private static int CalculateDepth(Node node, int level)
    {
      if (node == null)
        return level;
      if (node.Children == null || node.Children.Count == 0)
        return level + 1;
      int maxdepth = level;
      foreach (Node child in node.Children)
      {
        int depth = CalculateDepth(child, level + 1);
        if (depth > maxdepth)
          maxdepth = depth;
      }
      return maxdepth;
    }

    /// <summary>
    /// A leaf is as wide as its measured label; a branch is the sum of its children plus the gaps,
    /// and its own label is not measured.
    /// </summary>
    private int CalculateWidth(Node node)
    {
      if (node == null)
        return 0;

      if (node.Children == null || node.Children.Count == 0)
        using (Graphics g = Graphics.FromHwnd(Handle))
          return (int)g.MeasureString(node.Label, Font).Width;

      int total = 0;
      foreach (Node child in node.Children)
        total += CalculateWidth(child);

      total += (node.Children.Count - 1) * Spacing;
      return total;
    }

    /// <summary>
    /// Must run before AdjustScrollbars, which reads both cached sizes.
    /// </summary>
    private void Recalculate()
    {
      _treeHeight = VSpacing * CalculateDepth(_tree, 0) + 10;
      _treeWidth = CalculateWidth(_tree) + 10;
      AdjustScrollbars();
    }

    public void Redraw()
    {
      Recalculate();
      Invalidate(true);
    }

    protected override void Dispose(bool disposing )
    {
      if( disposing )
      {
        if(components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose( disposing );
    }

    #region Component Designer generated code
    private void InitializeComponent()
    {
      components = new System.ComponentModel.Container();
      _hScrollBar1 = new HScrollBar();
      _vScrollBar1 = new VScrollBar();
      _panel1 = new Panel();
      _vScrollPanel = new Panel();
      _drawingPanel = new DoubleBufferPanel();
      ContextMenuNode = new ContextMenu();
      _miDeleteNode = new MenuItem();
      ContextMenuBranch = new ContextMenu();
      _miDeleteBranch = new MenuItem();
      _toolTip1 = new ToolTip(components);
      _contextMenuContent = new ContextMenu();
      _miFitToPage = new MenuItem();
      _miDefaultZoom = new MenuItem();
      _menuItem3 = new MenuItem();
      _miClear = new MenuItem();
      _panel1.SuspendLayout();
      SuspendLayout();
      _hScrollBar1.Dock = DockStyle.Bottom;
      _hScrollBar1.Location = new System.Drawing.Point(0, 319);
      _hScrollBar1.Name = "_hScrollBar1";
      _hScrollBar1.Size = new System.Drawing.Size(367, 17);
      _hScrollBar1.TabIndex = 0;
      _hScrollBar1.Scroll += hScrollBar1_Scroll;
      _vScrollBar1.Dock = DockStyle.Right;
      _vScrollBar1.Location = new System.Drawing.Point(0, 0);
      _vScrollBar1.Name = "_vScrollBar1";
      _vScrollBar1.Size = new System.Drawing.Size(17, 319);
      _vScrollBar1.TabIndex = 1;
      _vScrollBar1.Scroll += vScrollBar1_Scroll;
      _panel1.Controls.Add(_vScrollBar1);
      _panel1.Controls.Add(_vScrollPanel);
      _panel1.Dock = DockStyle.Right;
      _panel1.Location = new System.Drawing.Point(367, 0);
      _panel1.Name = "_panel1";
      _panel1.Size = new System.Drawing.Size(17, 336);
      _panel1.TabIndex = 2;
      _vScrollPanel.Dock = DockStyle.Bottom;
      _vScrollPanel.Location = new System.Drawing.Point(0, 319);
      _vScrollPanel.Name = "_vScrollPanel";
      _vScrollPanel.Size = new System.Drawing.Size(17, 17);
      _vScrollPanel.TabIndex = 2;
      _drawingPanel.Dock = DockStyle.Fill;
      _drawingPanel.Location = new System.Drawing.Point(0, 0);
      _drawingPanel.Name = "_drawingPanel";
      _drawingPanel.Size = new System.Drawing.Size(367, 319);
      _drawingPanel.TabIndex = 3;
      _drawingPanel.MouseWheeled += drawingPanel_MouseWheeled;
      _drawingPanel.Paint += drawingPanel_Paint;
      _drawingPanel.MouseMove += drawingPanel_MouseMove;
      _drawingPanel.MouseDown += drawingPanel_MouseDown;
      //
      // ContextMenuNode
      //
      ContextMenuNode.MenuItems.AddRange(new[] { _miDeleteNode });
      //
      // _miDeleteNode
      //
      _miDeleteNode.Index = 0;
      _miDeleteNode.Text = "Delete...";
      _miDeleteNode.Click += miDeleteNode_Click;
      //
      // ContextMenuBranch
      //
      ContextMenuBranch.MenuItems.AddRange(new[] { _miDeleteBranch });
      //
      // _miDeleteBranch
      //
      _miDeleteBranch.Index = 0;
      _miDeleteBranch.Text = "Delete...";
      _miDeleteBranch.Click += miDeleteBranch_Click;
      //
      // _contextMenuContent
      //
      _contextMenuContent.MenuItems.AddRange(new[] { _miFitToPage, _miDefaultZoom, _menuItem3, _miClear });
      //
      // _miFitToPage
      //
      _miFitToPage.Index = 0;
      _miFitToPage.Text = "Fit To Page";
      _miFitToPage.Click += miFitToPage_Click;
      //
      // _miDefaultZoom
      //
      _miDefaultZoom.Index = 1;
      _miDefaultZoom.Text = "Default Zoom";
      _miDefaultZoom.Click += miDefaultZoom_Click;
      //
      // _menuItem3
      //
      _menuItem3.Index = 2;
      _menuItem3.Text = "-";
      //
      // _miClear
      //
      _miClear.Index = 3;
      _miClear.Text = "Clear";
      _miClear.Click += miClear_Click;
      //
      // TreeControl
      //
      BackColor = Color.White;
      Controls.Add(_drawingPanel);
      Controls.Add(_hScrollBar1);
      Controls.Add(_panel1);
      Name = "TreeControl";
      Size = new System.Drawing.Size(384, 336);
      _panel1.ResumeLayout(false);
      ResumeLayout(false);
    }
    #endregion

    /// <summary>
    /// A new size changes the visible area, so the scroll bar LargeChange values must be
    /// recomputed.
    /// </summary>
    protected override void OnSizeChanged(EventArgs e)
    {
      base.OnSizeChanged(e);
      Redraw();
    }

    private void drawingPanel_Paint(object sender, PaintEventArgs e)
    {
      Graphics g = e.Graphics;
      Draw(g);
    }

    /// <summary>
    /// When the tree fits it is centred; otherwise it starts at the left or top edge. For example,
    /// a 367-wide panel and a 200-wide tree give x = 183 + 5 = 188. Scroll offsets are subtracted
    /// before drawing, under a uniform scale matrix.
    /// </summary>
    private void Draw(Graphics g)
    {
      // make a copy so that it can be restored at end.
      Matrix orig = g.Transform;
      g.Transform = new Matrix(_zoomFactor, 0, 0, _zoomFactor, 0, 0);

      int hScroll = _hScrollBar1.Value;
      int vScroll = _vScrollBar1.Value;
      int x = _drawingPanel.Width / 2;
      if (_treeWidth > _drawingPanel.Width)
        x = _treeWidth / 2;
      x += 5;
      int y;
      if (_treeHeight > _drawingPanel.Height)
        y = 0;
      else
        y = _drawingPanel.Height / 2 - _treeHeight / 2;
      y += 15;

      x -= hScroll;
      y -= vScroll;

      // With no children nothing is drawn. With one child the root keeps its old hit rectangle.
      if (_tree.Children.Count > 1)
        _tree.Draw(g, x, y);
      else if (_tree.Children.Count == 1)
        ((Node)_tree.Children[0]).Draw(g, x, y);

      g.Transform = orig; // restore
    }

    /// <summary>
    /// Left button only. Each node under the pointer is handled: a leaf becomes selected and a
    /// branch becomes active, while every other node loses highlight and selection.
    /// </summary>
    void drawingPanel_MouseDown(object sender, MouseEventArgs e)
    {
      int mouseX = (int)(e.X / _zoomFactor);
      int mouseY = (int)(e.Y / _zoomFactor);

      bool nodeChanged = false;
      Node foundNode = null;
      if (e.Button == MouseButtons.Left)
      {
        ArrayList nodes = AllNodes;
        foreach (Node node in nodes)
        {
          if (!node.Inside(mouseX, mouseY))
          {
            node.IsHighlighted = false;
            if (node.IsSelected)
              nodeChanged = true;
            node.IsSelected = false;
          }
          else
          {
            if (!node.IsBranch)
            {
              if (!node.IsSelected)
                nodeChanged = true;
              foundNode = node;
              node.IsSelected = true;
            }
            else
            {
              if (node != ActiveBranch)
                nodeChanged = true;
              foundNode = node;
              ActiveBranch = node;
            }
          }
        }

        // BranchSelected fires only for a branch that has a handler. Otherwise NodeSelected fires,
        // with a branch, a leaf, or null when a click on empty space cleared a selection.
        if (nodeChanged)
        {
          if (BranchSelected != null && foundNode != null && foundNode.IsBranch)
            BranchSelected(foundNode);
          else if (NodeSelected != null)
            NodeSelected(foundNode);
        }
        Invalidate(true);
      }
    }

    /// <summary>
    /// The content menu is the default; it switches to the node or branch menu while the pointer is
    /// over one.
    /// </summary>
    private void drawingPanel_MouseMove(object sender, MouseEventArgs e)
    {
      int mouseX = (int)(e.X / _zoomFactor);
      int mouseY = (int)(e.Y / _zoomFactor);

      bool refresh = false, faderefresh = false;
      ArrayList nodes = AllNodes;

      ContextMenu = _contextMenuContent;
      foreach (Node node in nodes)
      {
        if (!node.Inside(mouseX, mouseY))
        {
          if (node.IsHighlighted)
            refresh = true;
          node.IsHighlighted = false;
          continue;
        }

        if (!node.IsHighlighted)
          refresh = true;
        node.IsHighlighted = true;
        CurrentNode = node;

        if (node.IsBranch)
          ContextMenu = ContextMenuBranch;
        else
          ContextMenu = ContextMenuNode;

        // The Parent/Count test skips the root when it is not drawn, which is the case whenever it
        // has fewer than two children.
        if (node.MouseOverLabel != null && (node.Parent != null || node.Children.Count > 1))
        {
          faderefresh = true;
          _toolTip1.SetToolTip(_drawingPanel, node.MouseOverLabel);
          _toolTip1.ShowAlways = true;
          _toolTip1.InitialDelay = 0;
        }
      }
      if (!faderefresh)
        _toolTip1.SetToolTip(_drawingPanel, "");

      if (refresh)
        Invalidate(true);
    }

    /// <summary>
    /// Scroll ranges span the tree; LargeChange is the visible panel size in tree units. Only the
    /// horizontal position is kept and clamped: with a tree 500 wide and a view 300 wide it is
    /// capped at 200, and a negative cap ends at 0.
    /// </summary>
    private void AdjustScrollbars()
    {
      int savehorzvalue = _hScrollBar1.Value;

      _vScrollBar1.Minimum = 0;
      _vScrollBar1.Maximum = _treeHeight;

      _hScrollBar1.Minimum = 0;
      _hScrollBar1.Maximum = _treeWidth;

      _vScrollBar1.LargeChange = (int)(_drawingPanel.Height / _zoomFactor);
      _hScrollBar1.LargeChange = (int)(_drawingPanel.Width / _zoomFactor);

      _vScrollBar1.SmallChange = 5;
      _hScrollBar1.SmallChange = 5;

      if (savehorzvalue > (_hScrollBar1.Maximum - _hScrollBar1.LargeChange))
        savehorzvalue = (_hScrollBar1.Maximum - _hScrollBar1.LargeChange);
      if (savehorzvalue < _hScrollBar1.Minimum)
        _hScrollBar1.Value = _hScrollBar1.Minimum;
      else if (savehorzvalue > _hScrollBar1.Maximum)
        _hScrollBar1.Value = _hScrollBar1.Maximum;
      else
        _hScrollBar1.Value = savehorzvalue;
    }

    /// <summary>
    /// Paints into a throwaway bitmap to refresh node rectangles, then adds the scroll value back
    /// to get unscrolled positions. With value 100, LargeChange 300 and a node spanning 450 to 480,
    /// xpos becomes 180. Only horizontal scrolling is adjusted.
    /// </summary>
    public void EnsureVisible(Node node)
    {
      Recalculate();

      Bitmap bm = new Bitmap(_drawingPanel.Width, _drawingPanel.Height);
      using (Graphics g = Graphics.FromImage(bm))
        Draw(g);
      bm.Dispose();

      float tempx = node.x + _hScrollBar1.Value;
      float tempy = node.y;
      float tempwidth = tempx + node.Width;
      float tempheight = tempy + node.Height;

      int xpos = _hScrollBar1.Value;
      if (tempx < _hScrollBar1.Value)
        xpos = (int)tempx;
      if (tempwidth > _hScrollBar1.Value + _hScrollBar1.LargeChange)
        xpos = (int)tempwidth - _hScrollBar1.LargeChange;
      if (xpos >= _hScrollBar1.Minimum && xpos < _hScrollBar1.Maximum)
        _hScrollBar1.Value = xpos;

      Invalidate(true);
    }

    private void vScrollBar1_Scroll(object sender, ScrollEventArgs e)
    {
      Invalidate(true);
    }

    private void hScrollBar1_Scroll(object sender, ScrollEventArgs e)
    {
      Invalidate(true);
    }

    /// <summary>
    /// Deleting the root's branch empties the tree; otherwise the parent becomes active.
    /// NodeDeleted is not raised here.
    /// </summary>
    private void miDeleteBranch_Click(object sender, EventArgs e)
    {
      if (CurrentNode == null)
        return;
      if (MessageBox.Show(this, "Are you sure you want to delete this entire branch?", "", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
      {
        if (CurrentNode == _tree)
        {
          _tree.Children.Clear();
          ActiveBranch = _tree;
        }
        else
        {
          CurrentNode.Parent.Children.Remove(CurrentNode);
          ActiveBranch = CurrentNode.Parent;
        }
        Redraw();
      }
    }

    /// <summary>
    /// NodeDeleted is raised with a null argument, not the removed node.
    /// </summary>
    private void miDeleteNode_Click(object sender, EventArgs e)
    {
      if (CurrentNode == null)
        return;
      if (MessageBox.Show(this, "Are you sure you want to delete this node?", "", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
      {
        CurrentNode.Parent.Children.Remove(CurrentNode);
        Redraw();
        if (NodeDeleted != null)
          NodeDeleted(null);
      }
    }

    private void drawingPanel_MouseWheeled(object sender, MouseEventArgs e)
    {
      ZoomOn(e.X, e.Y, e.Delta > 0 ? 1.5f : 1.0f / 1.5f);
    }

    /// <summary>
    /// Multiplicative: one wheel step in and one out return to roughly the same factor, subject to
    /// float rounding.
    /// </summary>
    private void ZoomOn(float x, float y, float fac)
    {
      _zoomFactor *= fac;
      AdjustScrollbars();
      Invalidate(true);
    }

    public float ZoomFactor
    {
      get { return _zoomFactor; }
      set
      {
        _zoomFactor = value;
        AdjustScrollbars();
        Invalidate(true);
      }
    }

    /// <summary>
    /// Shrinks only, never enlarges: a control 384 wide and a tree 760 wide give 384 / 800 = 0.48.
    /// </summary>
    private void miFitToPage_Click(object sender, EventArgs e)
    {
      float fac = (float)Width / (_treeWidth + 40);
      if (fac > 1) fac = 1;
      ZoomFactor = fac;
    }

    private void miDefaultZoom_Click(object sender, EventArgs e)
    {
      ZoomFactor = 1F;
    }

    private void miClear_Click(object sender, EventArgs e)
    {
      Clear();
    }

    /// <summary>
    /// Double-buffered, user-painted surface whose OnMouseWheel raises MouseWheeled instead of
    /// calling the base handler.
    /// </summary>
    private class DoubleBufferPanel : UserControl
    {
      public event MouseEventHandler MouseWheeled;

      public DoubleBufferPanel()
      {
        SetStyle(ControlStyles.StandardClick, true);
        SetStyle(ControlStyles.StandardDoubleClick, true);
        SetStyle(ControlStyles.AllPaintingInWmPaint, true);
        SetStyle(ControlStyles.UserPaint, true);
        SetStyle(ControlStyles.DoubleBuffer, true);
        SetStyle(ControlStyles.Selectable, true);
        SetStyle(ControlStyles.ResizeRedraw, true);
        SetStyle(ControlStyles.ContainerControl, true);
        SetStyle(ControlStyles.SupportsTransparentBackColor, true);
      }

      protected override void OnMouseWheel(MouseEventArgs e)
      {
        if (MouseWheeled != null)
          MouseWheeled(this, e);
      }
    }
  }
}
