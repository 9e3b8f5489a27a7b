using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using Ralnedex.InterOp.Common;
using System;

namespace Ralnedex.Table
{
    /// <summary>
    /// Marks rows in a table
    /// </summary>
    public class RowMarking : IDisposable
    {
        const int IMAGE_BUFFER = 25;
        const int SHORTCUT_RIGHTBUFFER = 10;
        const int SHORTCUT_BUFFER = 25;
        private const string configureMenuText = "Configure Marks...";
        public const string addMarkMenuText = "<Add New>";
        private const string clearMarkMenuText = "Clear Marks";
        private const string markRowsMenuText = "Mark Selected Rows";
        private const string setMarkMenuText = "Set Mark Colors";
        public const string allMenuText = "<All>";
        private const string changeMarkedToSelected = "Select Marked Rows";

        protected TableControl parentControl = null;
        protected ArrayList _markedColors = new ArrayList();
        protected Hashtable _markedRows = new Hashtable();
        protected EventDispatcher dispatcher = null;
        private ImageList _imageList = null;
        int IMAGE_WIDTH = SystemInformation.SmallIconSize.Width;
        int IMAGE_HEIGHT = SystemInformation.SmallIconSize.Height;
        private Hashtable _hashTable = new Hashtable();

        /// <summary>
        /// C'tor
        /// </summary>
        /// <param name="parent"></param>
        public RowMarking(TableControl parent)
        {
            parentControl = parent;
            Initialize();
            // The static map is keyed by table control, so a menu handler can find the RowMarking
            // for its table. Dispose and the finalizer remove the entry.
            lock (_tableList.SyncRoot)
                _tableList[parentControl] = this; // So a menu item knows when selected, that it is related to us.
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="source"></param>
        public RowMarking(RowMarking source)
        {
            // This constructor does not register in the static table list.
            Copy(source);
        }

        public RowMarking(EventDispatcher parent)
        {
            // The table is not fixed here. Methods that need one read dispatcher.PrimaryTable when
            // they run.
            dispatcher = parent;
            Initialize();
        }

        protected void Initialize()
        {
        }

        /// <summary>
        /// Adds the default marks
        /// </summary>
        public void AddDefaultMarks()
        {
            // Each AddMark re-sorts by name, so the list ends as Blue, Green, Red, Wheat, Yellow.
            // Calling this again only recolours marks that already exist.
            AddMark(Color.Red.Name,Color.Red);
            AddMark(Color.Green.Name, Color.Green);
            AddMark(Color.Blue.Name, Color.Blue);
            AddMark(Color.Yellow.Name, Color.Yellow);
            AddMark(Color.Wheat.Name, Color.Wheat);
        }

        public void Copy(RowMarking source)
        {
            // Dispatcher, table and image list are shared with the source. Only the marks are
            // duplicated.
            dispatcher = source.dispatcher;
            parentControl = source.parentControl;
            this._markedColors.Clear();
            Hashtable copies = new Hashtable();
            foreach (RowMark mark in source._markedColors)
            {
                RowMark copy = new RowMark(mark.Name, mark.MarkColor);
                _markedColors.Add(copy);
                copies[mark] = copy;
            }
            // The row entries are pointed at the copies made above, so they share the new marks.
            _markedRows = new Hashtable();
            IDictionaryEnumerator rowEn = source._markedRows.GetEnumerator();
            while (rowEn.MoveNext())
            {
                RowMark copied = copies[rowEn.Value] as RowMark;
                _markedRows[rowEn.Key] = (copied != null) ? copied : rowEn.Value;
            }
            _imageList = source._imageList;
        }

        /// <summary>
        /// Returns the number/count of marks
        /// </summary>
        /// <returns></returns>
        public int NumberOfMarks()
        {
            return _markedColors.Count;
        }

        /// <summary>
        /// Gets/Sets the list of marks
        /// </summary>
        public Hashtable ListOfMarks
        {
            get
            {
                // The result maps name to colour and is built fresh each call, so editing it
                // changes nothing here.
                Hashtable h = new Hashtable();
                if (_markedColors == null)
                    return h;
                // This getter sorts _markedColors in place as a side effect.
                _markedColors.Sort(new myMarkedColorClass()); // sort this for the custom marks
                for (int i = 0; i < _markedColors.Count; i++)
                {
                    if (_markedColors[i] is RowMark)
                    {
                        RowMark m = _markedColors[i] as RowMark;
                        if (m.Name != null)
                            h[m.Name] = m.MarkColor;
                    }
                }
                return h;
            }
            set
            {
                // Rows keep the RowMark objects they already held, even though those objects leave
                // the list.
                _markedColors.Clear();
                if (value == null)
                    return;
                IDictionaryEnumerator en = value.GetEnumerator();
                while (en.MoveNext())
                {
                    // Each value must be a Color or the unboxing cast throws. Each entry also
                    // re-sorts and calls DoDirty.
                    AddMark(en.Key as string, (Color)en.Value);
                }
                _markedColors.Sort(new myMarkedColorClass()); // sort this for the custom marks
            }
        }

        /// <summary>
        /// D'tor
        /// </summary>
        ~RowMarking()
        {
            // Be sure to remove this from our static list
            lock (_tableList.SyncRoot)
            {
                if (parentControl != null && _tableList[parentControl] == this)
                    _tableList.Remove(parentControl);
            }
        }

        /// <summary>
        /// Searches for the menu item by text
        /// </summary>
        /// <param name="menu"></param>
        /// <param name="menuText"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public MenuItem LocateMenuItem(Menu.MenuItemCollection menu, string menuText, out int index)
        {
            index = 0;
            foreach (MenuItem item in menu)
            {
                // This is an exact, case-sensitive text match. When nothing matches, index ends
                // equal to the item count.
                if (item.Text.Equals(menuText))
                    return item;
                index++;
            }
            return null;
        }

        /// <summary>
        /// Invoked when the menu popup is activated.
        /// </summary>
        /// <param name="contextMenu1"></param>
        /// <param name="e"></param>
        public void contextMenu1_Popup(ContextMenu contextMenu1, EventArgs e)
        {
            int index = 0;
            // Sorting first makes the submenus below list marks in name order.
            _markedColors.Sort(new myMarkedColorClass());
            // Add configure menu item if we don't find one
            if (LocateMenuItem(contextMenu1.MenuItems, configureMenuText, out index) == null)
            {
                // The separator is added only together with the configure item, so repeated popups
                // add it once.
                MenuItem newItem = new MenuItem("-");
                contextMenu1.MenuItems.Add(newItem);
                MenuItem mi = new MenuItem(configureMenuText);
                mi.Click += new EventHandler(configureMark_Click);
                contextMenu1.MenuItems.Add(mi);
            }
            // Add 'Mark Selected Rows' menu item
            if (LocateMenuItem(contextMenu1.MenuItems, markRowsMenuText, out index) == null)
            {
                MenuItem newItem = new MenuItem(markRowsMenuText);
                newItem.Click += new EventHandler(markItem_Click);
                contextMenu1.MenuItems.Add(newItem);
            }

            // Add 'Select Marked Rows' menu item
            if (LocateMenuItem(contextMenu1.MenuItems, changeMarkedToSelected, out index) == null)
            {
                MenuItem newItem = new MenuItem(changeMarkedToSelected);
                // No Click handler is set here. Only its sub-items act.
                contextMenu1.MenuItems.Add(newItem);
            }

            // Add 'Clear Marked Rows' menu item
            if (LocateMenuItem(contextMenu1.MenuItems, clearMarkMenuText, out index) == null)
            {
                MenuItem newItem = new MenuItem(clearMarkMenuText);
                newItem.Click += new EventHandler(clearItem_Click);
                contextMenu1.MenuItems.Add(newItem);
            }

            // Mark Rows Menu Item Bar
            MenuItem markMenuBar = LocateMenuItem(contextMenu1.MenuItems, markRowsMenuText, out index);
            // The submenus are cleared and rebuilt on every popup so they follow the current
            // marks.
            markMenuBar.MenuItems.Clear();
            MenuItem item_AddNew = new MenuItem(addMarkMenuText);
            item_AddNew.Click += new EventHandler(addMark_Click);
            markMenuBar.MenuItems.Add(item_AddNew);

            foreach (Object o2 in _markedColors)
            {
                RowMark markCol = o2 as RowMark;
                MenuItem item = new MenuItem(markCol.Name);
                // Make it easier to click on a colored menu item
                // Add onDrawItem & OnMeasureItem to our items
                item.Click += new EventHandler(markItem_Click);
                item.OwnerDraw = true;
                item.DrawItem += new DrawItemEventHandler(markItem_DrawItem);
                item.MeasureItem += new MeasureItemEventHandler(OnMeasureItem);
                markMenuBar.MenuItems.Add(item);
            }
            
            MenuItem changeMenuBar = LocateMenuItem(contextMenu1.MenuItems,changeMarkedToSelected, out index);
            changeMenuBar.MenuItems.Clear();
            // Add '<All>' menu item
            MenuItem allItem = new MenuItem(allMenuText);
            allItem.Click += new EventHandler(selectMarkItem_Click);
            changeMenuBar.MenuItems.Add(allItem);
            // Only this submenu is disabled when there are no marks. The clear submenu stays
            // enabled.
            changeMenuBar.Enabled = _markedColors.Count>0;
            foreach (Object o2 in _markedColors)
            {
                RowMark markCol = o2 as RowMark;
                MenuItem item = new MenuItem(markCol.Name);
                item.Click += new EventHandler(selectMarkItem_Click);
                changeMenuBar.MenuItems.Add(item);
            }

            MenuItem clearMenuBar = LocateMenuItem(contextMenu1.MenuItems,clearMarkMenuText,out index);
            clearMenuBar.MenuItems.Clear();
            // Add '<All>' menu item
            MenuItem allItem2 = new MenuItem(allMenuText);
            allItem2.Click += new EventHandler(clearItem_Click);
            clearMenuBar.MenuItems.Add(allItem2);
            // Add marked columns
            foreach (Object o2 in _markedColors)
            {
                RowMark markCol = o2 as RowMark;
                MenuItem item = new MenuItem(markCol.Name);
                // Make it easier to click on a colored menu item
                // Add onDrawItem & OnMeasureItem to our items
                item.Click += new EventHandler(clearItem_Click);
                item.OwnerDraw = true;
                item.DrawItem += new DrawItemEventHandler(markItem_DrawItem);
                item.MeasureItem += new MeasureItemEventHandler(OnMeasureItem);
                clearMenuBar.MenuItems.Add(item);
            }
        }

        /// <summary>
        /// Returns a list of marked keys/colors
        /// </summary>
        public ArrayList MarkedKeys
        {
            get
            {
                _markedColors.Sort(new myMarkedColorClass());
                // This returns the live list, not a copy. Callers that change it change the marks.
                return this._markedColors;
            }
        }

        /// <summary>
        /// Allows you to retrieve or set the list of marked rows/colors
        /// </summary>
        public Hashtable MarkedRows
        {
            get
            {
                Hashtable h = new Hashtable();
                IDictionaryEnumerator e = _markedRows.GetEnumerator();
                while (e.MoveNext())
                {
                    // The result maps row index to mark name. It is a new table, so edits do not
                    // reach _markedRows.
                    h[e.Key] = (e.Value as RowMark).Name;
                }
                return h;
            }
            set
            {
                _markedRows.Clear();
                if (value == null)
                    return;
                IDictionaryEnumerator e = value.GetEnumerator();
                while (e.MoveNext())
                {
                    // Keys must be boxed ints or the cast throws. The name lookup creates a blue
                    // mark for a name that is not yet known.
                    _markedRows[(int)e.Key] = this[e.Value as string];
                }
                DoDirty();
            }
        }

        /// <summary>
        /// Renames the name associated with a given row.  
        /// </summary>
        /// <param name="oldName"></param>
        /// <param name="newName"></param>
        public void ChangeMarkedRowNames(string oldName, string newName)
        {
            IDictionaryEnumerator e = _markedRows.GetEnumerator();
            while (e.MoveNext())
            {
                RowMark mark = e.Value as RowMark;
                // Row entries hold RowMark objects, not names. Renaming changes the object itself,
                // and with it every row and list entry that shares that object.
                if (mark.Name.Equals(oldName))
                    mark.Name = newName;
            }
        }

        /// <summary>
        /// True if the given mark name is used.
        /// </summary>
        /// <param name="markName"></param>
        /// <returns></returns>
        public bool IsMarkUsed(string markName)
        {
            IDictionaryEnumerator e = _markedRows.GetEnumerator();
            while (e.MoveNext())
            {
                if ((e.Value as RowMark).Name.Equals(markName))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns at index 'index'
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public RowMark GetMarkedRow(int index)
        {
            // Hashtable compares boxed int keys by value, so a fresh boxed index finds the entry.
            if (_markedRows.ContainsKey(index))
            {
                RowMark rm = _markedRows[index] as RowMark;
                return rm;
            }
            return null;
        }

        /// <summary>
        /// True if the name exists
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool DoesMarkNameExist(string name)
        {
            foreach (Object obj in _markedColors)
            {
                RowMark rMark = obj as RowMark;
                if (rMark.Name.Equals(name))
                    return true;
            }
            return false;
        }
        
        /// <summary>
        /// Adds a new mark with the given mark name and color
        /// </summary>
        /// <param name="nameOfMark"></param>
        /// <param name="markColor"></param>
        public void AddMark(string nameOfMark, Color markColor)
        {
            // An existing name is only recoloured, so this overload never adds a duplicate name.
            // Names match by ordinal, case-sensitive comparison.
            if (DoesMarkNameExist(nameOfMark))
            {
                this[nameOfMark].MarkColor = markColor;
            }
            else
            {
                _markedColors.Add(new RowMark(nameOfMark, markColor));
            }
            _markedColors.Sort(new myMarkedColorClass());
            DoDirty();
        }

        /// <summary>
        /// Adds a new mark with the given specifications
        /// </summary>
        /// <param name="item"></param>
        public void AddMark(RowMark item)
        {
            // Unlike the name overload, this one adds the object without checking for a duplicate
            // name.
            _markedColors.Add(item);
            _markedColors.Sort(new myMarkedColorClass());
            DoDirty();
        }

        /// <summary>
        /// Clears out rows have the given mark name
        /// </summary>
        /// <param name="nameOfMark"></param>
        /// <returns></returns>
        public bool ClearMark(string nameOfMark)
        {
            // "<All>" is reserved and means every marked row. The mark types themselves are kept.
            if (nameOfMark.Equals(RowMarking.allMenuText))
                return ClearMark(); // Remove 'em all.
            if (!DoesMarkNameExist(nameOfMark))
                return false;
            // Keys are collected first because a Hashtable cannot be changed while it is being
            // enumerated.
            ArrayList delKeys = new ArrayList();
            IDictionaryEnumerator e = _markedRows.GetEnumerator();
            while (e.MoveNext())
            {
                RowMark rMark = (RowMark)e.Value;
                if (rMark.Name.Equals(nameOfMark))
                    delKeys.Add(e.Key);
            }
            foreach (Object o in delKeys)
            {
                _markedRows.Remove(o);
            }
            UpdateObservers(false);
            DoDirty(); 
            return true;
        }

        /// <summary>
        /// Clears all of the rows that have been marked.
        /// </summary>
        /// <returns></returns>
        public bool ClearMark()
        {
            _markedRows.Clear();
            UpdateObservers(false);
            DoDirty(); 
            return true;
        }

        /// <summary>
        /// Clears all of the rows, and all of the marked options.
        /// </summary>
        /// <returns></returns>
        public bool Clear()
        {
            // Neither observers nor the table are told about this change.
            _markedRows.Clear();
            _markedColors.Clear();
            return true;
        }

        /// <summary>
        /// Changes the color of a given mark
        /// </summary>
        /// <param name="nameOfMark"></param>
        /// <param name="markColor"></param>
        /// <returns></returns>
        public bool ChangeMarkColor(string nameOfMark, Color markColor)
        {
            // An unknown name is first created as a blue mark by the indexer, then recoloured.
            this[nameOfMark].MarkColor = markColor;
            UpdateObservers(false);
            DoDirty(); 
            return true;
        }

        /// <summary>
        /// Mark a row in the grid at the specified index.  You must know the name of the mark type.
        /// </summary>
        /// <param name="rowIndex"></param>
        /// <param name="nameOfMark"></param>
        /// <returns></returns>
        public bool MarkRow(int rowIndex, string nameOfMark)
        {
            if (dispatcher != null)
                parentControl = dispatcher.PrimaryTable;
            // The range is checked only when a table is known. Without one, any index is stored.
            if (parentControl != null)
            {
                if (rowIndex < 0 || rowIndex > parentControl.ITable.NumRows)
                    return false;
            }

            // A row holds at most one mark, so marking it again replaces the old mark. An unknown
            // name creates a new blue mark.
            _markedRows[rowIndex] = this[nameOfMark];
            UpdateObservers(false);
            DoDirty(); 
            return true;
        }

        /// <summary>
        /// Marks a row with the mark of the given color, adding a mark named after the color if needed
        /// </summary>
        /// <param name="rowIndex"></param>
        /// <param name="colorOfMark"></param>
        /// <returns></returns>
        public bool MarkRow(int rowIndex, Color colorOfMark)
        {
            // Color.Name gives the known name, such as "Red", or a hex string for colours without
            // one.
            if (!DoesMarkNameExist(colorOfMark.Name))
            {
                AddMark(colorOfMark.Name, colorOfMark);
            }
            // The first mark in name order whose colour equals this one wins, even if it has a
            // different name. Color equality also compares name and known-colour state, not only
            // ARGB.
            foreach (RowMark m in _markedColors)
            {
                if (m.MarkColor == colorOfMark)
                {
                    MarkRow(rowIndex, m.Name);
                    return true;
                }
            }
            // This is reached only when no mark matched the colour.
            DoDirty(); 
            return false;
        }

        /// <summary>
        /// Mark many rows in the table by a given mark name.  You must know the name beforehand.
        /// </summary>
        /// <param name="rowIndex"></param>
        /// <param name="nameOfMark"></param>
        /// <returns></returns>
        public bool MarkRow(int[] rowIndex, string nameOfMark)
        {
            bool good = true;
            // Marking continues past a failed row. The result is false if any row failed, and each
            // call notifies observers unless they are suspended.
            foreach (int i in rowIndex)
            {
                if (!MarkRow(i, nameOfMark))
                    good = false;
            }
            DoDirty(); 
            return good;
        }

        /// <summary>
        /// Remove a mark from a given row.
        /// </summary>
        /// <param name="rowIndex"></param>
        /// <returns></returns>
        public bool RemoveMarkOnRow(int rowIndex)
        {
            if (!_markedRows.ContainsKey(rowIndex))
                return false;
            // Observers are not notified here, only the table.
            _markedRows.Remove(rowIndex);
            DoDirty(); 
            return true;
        }

        /// <summary>
        /// Remove a given type of mark
        /// </summary>
        /// <param name="nameOfMark"></param>
        /// <returns></returns>
        public bool RemoveMark(string nameOfMark)
        {
            if (!DoesMarkNameExist(nameOfMark))
                return false;
            ClearMark(nameOfMark);
            _markedColors.Remove(nameOfMark);
            _markedColors.Sort(new myMarkedColorClass());
            DoDirty(); 
            return true;
        }

        /// <summary>
        /// Remove all mark types
        /// </summary>
        /// <returns></returns>
        public bool RemoveAllMarks()
        {
            // Rows keep their marks. VerifyMarks drops rows whose mark name no longer exists.
            _markedColors.Clear();
            DoDirty(); 
            return true;
        }

        /// <summary>
        /// Validate the markings.  It is possible the name of a mark changed, and is subsequently no longer in the column
        /// </summary>
        public void VerifyMarks()
        {
            // Enumeration restarts after each removal, because removing invalidates the
            // enumerator. Cost grows with rows times removals.
            bool anotherPass = true;
            while (anotherPass)
            {
                anotherPass = false;
                IDictionaryEnumerator e = _markedRows.GetEnumerator();
                while (e.MoveNext())
                {
                    RowMark rMark = e.Value as RowMark;
                    if (!DoesMarkNameExist(rMark.Name))
                    {
                        _markedRows.Remove(e.Key);
                        anotherPass = true;
                        break;
                    }
                }
            }
        }

        private void markItem_DrawItem(object sender, DrawItemEventArgs e)
        {
            MenuItem mi = (MenuItem)sender;
            MenuHelper mv = new MenuHelper(mi, e.Graphics, _imageList);
            bool bSelected = ((e.State & DrawItemState.Selected) > 0);
	 
            // The normal menu background is used when the item text is not a mark.
            Color c=(SystemBrushes.Menu as SolidBrush).Color;
            if (_markedColors.Contains(mi.Text))
            {
                c = this[mi.Text].MarkColor;
            }
            using(SolidBrush sb = new SolidBrush(c))
                mv.DrawBackground(e.Bounds, bSelected, sb);

            if (mv.IsSeperator() == true)
            {
                mv.DrawSeperator(e.Bounds);
                return;
            }

            int ixImage = GetMenuImageIndex(sender);
            using(SolidBrush sb = new SolidBrush(c))
                mv.DrawMenu(e.Bounds, bSelected, ixImage,sb);
        }

        /// <summary>
        /// Gets the index of the menu item image
        /// </summary>
        /// <param name="sender"></param>
        /// <returns></returns>
        private int GetMenuImageIndex(Object sender)
        {
            string imageIndex = GetMenuImage(sender as Component);
            if (_imageList != null && imageIndex != null && imageIndex.Length >= 0)
            {
                int index = Convert.ToInt32(imageIndex);
                if ((index >= 0) && (index < (_imageList.Images.Count)))
                {
                    return index;
                }
            }
            return -1;
        }

        /// <summary>
        /// Gets the menu item image from the hash-table
        /// </summary>
        /// <param name="component"></param>
        /// <returns></returns>
        public string GetMenuImage(Component component)
        {
            if (_hashTable.Contains(component))
            {
                return (string)_hashTable[component];
            }
            return null;
        }

        private void OnMeasureItem(object sender, MeasureItemEventArgs e)
        {
            MenuItem mi = (MenuItem)sender;
            MenuHelper mv = new MenuHelper(mi, e.Graphics, _imageList);
            e.ItemHeight = mv.CalcHeight();
            e.ItemWidth = mv.CalcWidth();

        }

        private void clearItem_Click(object sender, EventArgs e)
        {
            if (sender is MenuItem)
            {
                MenuItem mi = (sender as MenuItem);
                // This path clears the rows directly, so it notifies observers but does not call
                // DoDirty.
                if (mi.Text.Equals(RowMarking.allMenuText))
                {
                    _markedRows.Clear();
                    UpdateObservers(false);
                    return;
                }
                ClearMark(mi.Text);
                DoDirty();
            }
        }

        public void addMark_Click(object sender, EventArgs e)
        {
            // The suggested name avoids clashes. If "Default" and "Default0" exist, "Default1" is
            // proposed.
            RowMark rm = new RowMark("Default", Color.Black);
            if (DoesMarkNameExist(rm.Name))
            {
                int i = 0;
                while (DoesMarkNameExist(rm.Name))
                    rm.Name = "Default" + i++;
            }

            TextInputForm tif = new TextInputForm(true);
            // The validator cancels when the typed text equals an existing mark name, so
            // AddMark(RowMark) below gets a new name.
            tif.ValidateText += new CancelEventHandler(tif_ValidateText);
            tif.Text = "Select Mark Name";
            tif.InputValue = rm.Name;
            if (tif.ShowDialog(parentControl) != DialogResult.OK)
                return;
            rm.Name = tif.InputValue;
            rm.MarkColor = tif.SelectedColor.ChosenColor;
            AddMark(rm);
            if (dispatcher != null)
                parentControl = dispatcher.PrimaryTable;
            if (parentControl == null)
                return;
            // Suspending stops each MarkRow from notifying. UpdateObservers(true) then forces one
            // update, and ResumeLayout sends another with the table as observer.
            SuspendLayout();
            for (int i = 0; i < parentControl.ITable.NumRows; i++)
            {
                if (parentControl.IsSelected(i))
                    MarkRow(i, rm.Name);
            }
            UpdateObservers(true);
            ResumeLayout(parentControl);
            DoDirty();
        }

        private void markItem_Click(object sender, EventArgs e)
        {
            if (sender is MenuItem)
            {
                if (dispatcher != null)
                    parentControl = dispatcher.PrimaryTable;
                if (parentControl == null)
                    return;
                MenuItem mi = (sender as MenuItem);
                // The menu text is used as the mark name. An unknown name becomes a new blue mark
                // through the indexer.
                string mark=mi.Text;

                SuspendLayout();
                for (int i = 0; i < parentControl.ITable.NumRows; i++)
                {
                    if (parentControl.IsSelected(i))
                        MarkRow(i, mark);
                }
                ResumeLayout(parentControl);
                DoDirty();
            }
        }

        private void changeItem_Click(object sender, EventArgs e)
        {
            if (sender is MenuItem)
            {
                if (dispatcher != null)
                    parentControl = dispatcher.PrimaryTable;
                if (parentControl == null)
                    return;
                MenuItem mi = (sender as MenuItem);
                ColorDialog cd = new ColorDialog();
                if (cd.ShowDialog() != DialogResult.OK)
                    return;
                // An existing name is recoloured, and a new one is added.
                AddMark(mi.Text, cd.Color);
                DoDirty(); 
            }
        }

        /// <summary>
        /// Releases resources associated with this object, removes from static list
        /// </summary>
        public void Dispose()
        {
            Clear();
            lock (_tableList.SyncRoot)
            {
                if (parentControl != null && _tableList[parentControl] == this)
                    _tableList.Remove(parentControl);
            }
        }

        /// <summary>
        /// Read-only table list
        /// </summary>
        public static Hashtable TableList
        {
            get
            {
                return _tableList; // static list of tables with row markings
            }
        }

        /// <summary>
        /// Sorting class for marked rows
        /// </summary>
        public class myMarkedColorClass : IComparer
        {
            int IComparer.Compare(object xIn, object yIn)
            {
                if ((xIn is RowMark) && (yIn is RowMark))
                {
                    // Names compare with culture-sensitive CompareTo. Non-RowMark items count as
                    // equal.
                    return (xIn as RowMark).Name.CompareTo((yIn as RowMark).Name);
                }
                return 0;
            }
        }

        /// <summary>
        /// Gets the RowMark by name
        /// </summary>
        public RowMark this[string name]
        {
            get
            {
                foreach (Object o in _markedColors)
                {
                    RowMark rMark = o as RowMark;
                    if (rMark.Name.Equals(name))
                        return rMark;
                }
                // A lookup miss is not an error. It adds a blue mark under that name and re-sorts,
                // so reading by name can grow the list.
                RowMark newrMark = new RowMark(name, Color.Blue);
                _markedColors.Add(newrMark);
                _markedColors.Sort(new myMarkedColorClass());
                return newrMark;
            }
        }

        /// <summary>
        /// Returns the mark at the given index
        /// </summary>
        public RowMark this[int index]
        {
            get
            {
                // The index is into the name-sorted list. Out of range gives null.
                if (_markedColors.Count > index && index >= 0)
                    return _markedColors[index] as RowMark;
                return null;
            }
        }

        /// <summary>
        /// Number of different types of marks
        /// </summary>
        public int NumberOfMarkTypes
        {
            get
            {
                return _markedColors.Count;
            }
        }

        /// <summary>
        /// Show the Configure Marks Dialog
        /// </summary>
        public void ShowConfigureMarksDlg()
        {
            configureMark_Click(null, null);
        }

        /// <summary>
        /// Displays the ConfigureMarksForm
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void configureMark_Click(object sender, EventArgs e)
        {
            // The form works from this instance. On OK, Copy replaces the marks, rows, dispatcher
            // and table with the form's result.
            ConfigureMarksForm form = new ConfigureMarksForm(this);
            if (dispatcher != null)
                parentControl = dispatcher.PrimaryTable;

            if (form.ShowDialog(parentControl) != DialogResult.OK)
            {
                return;
            }
            Copy(form.RowMarks);
            DoDirty(); 
            // This may be the only instance which the current "selected" mark is still used after they changed a mark's color.
            if (dispatcher == null)
            {
                UpdateObservers(false);
                return;
            }
            if (form.SelectedMark() == null)
            {
                // With no selected mark, observers get an empty row map along with the current
                // marks.
                dispatcher.markingsChanged(null, new Hashtable(), ListOfMarks);
                
            }
            else
            {
                Hashtable h = new Hashtable();
                if (dispatcher.PrimaryTable == null)
                    h = MarkedRows;
                else
                {
                    // The selected rows of the primary table get the chosen mark name, merged into
                    // the dispatcher's current markings.
                    h = dispatcher.TheMarkings.MarkedRows;
                    int[] rows = dispatcher.PrimaryTable.SelectedRows;
                    foreach (int row in rows)
                        h[row] = form.SelectedMark().Name;
                }
                dispatcher.markingsChanged(null, h, ListOfMarks);
            }
        }

        /// <summary>
        /// Notifies the observers that the markings changed
        /// </summary>
        /// <param name="forceUpdate"></param>
        public void UpdateObservers(bool forceUpdate)
        {
            // forceUpdate sends the update even while observer calls are suspended.
            if (!suspendObserverCalls || forceUpdate)
            {
                if (parentControl != null)
                {
                    // When bound to a table, the update goes through that table's dispatcher. The
                    // return keeps the dispatcher branch from also running.
                    parentControl.EventDispatcher.markingsChanged(null, MarkedRows, ListOfMarks);
                    return;
                }
                else if (dispatcher != null)
                {
                    dispatcher.markingsChanged(dispatcher.PrimaryTable, MarkedRows, ListOfMarks);
                }
            }
        }

        /// <summary>
        /// Notifies the observers that the markings changed
        /// </summary>
        /// <param name="theObserver"></param>
        public void UpdateObservers(ITableEventObserver theObserver)
        {
            if (!suspendObserverCalls)
            {
                if (parentControl != null)
                {
                    parentControl.EventDispatcher.markingsChanged(theObserver, MarkedRows, ListOfMarks);
                    return;
                }
                else if (dispatcher != null)
                {
                    dispatcher.markingsChanged(dispatcher.PrimaryTable, MarkedRows, ListOfMarks);
                }
            }
        }

        /// <summary>
        /// Avoid updating observers as we make several changes on large tables
        /// </summary>
        public void SuspendLayout()
        {
            suspendObserverCalls = true;
        }

        /// <summary>
        /// Done making changes on large tables, trigger the observers
        /// </summary>
        /// <param name="theObserver"></param>
        public void ResumeLayout(ITableEventObserver theObserver)
        {
            // The flag is cleared first. Otherwise the update below would be skipped.
            suspendObserverCalls = false;
            UpdateObservers(theObserver);
        }

        #region Miscellaneous Variables
        /// <summary>
        /// This table is shared by every RowMarking. Its keys are table controls and its values are
        /// the instances.
        /// </summary>
        static Hashtable _tableList = new Hashtable();
        private bool suspendObserverCalls = false;
        #endregion

        private void tif_ValidateText(object sender, CancelEventArgs e)
        {
            if (sender is TextBox)
            {
                TextBox box = sender as TextBox;
                foreach (RowMark item in MarkedKeys)
                {
                    if (box.Text.Equals(item.Name))
                    {
                        e.Cancel = true;
                        break;
                    }
                }
            }
        }

        private void markToSelected_Click(object sender, EventArgs e)
        {
        }

        private void selectMarkItem_Click(object sender, EventArgs e)
        {
            if (sender is MenuItem)
            {
                if (dispatcher != null)
                    parentControl = dispatcher.PrimaryTable;
                if (parentControl == null)
                    return;
                parentControl.SelectMarked((sender as MenuItem).Text);
            }
        }

        public void DoDirty()
        {
            // The table is taken from the dispatcher only when none is set. Other methods refresh
            // it every time.
            if ((parentControl == null) && (dispatcher != null))
                parentControl = dispatcher.PrimaryTable;
            if (parentControl != null)
            {
                // Invalidate(true) also repaints child controls, so mark colours redraw everywhere
                // in the table.
                parentControl.Invalidate(true);
                parentControl.DoDirty();
            }
        }
    }
}
