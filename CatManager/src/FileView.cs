/*
 * Shows the entries of one HfsDirectory in an owner-drawn, virtual-mode ListView, adding a back
 * link row at index 0 whenever the directory has a parent. ShowDirectory resets ItemList, the
 * view's own cache of ListViewItems each tagged with a FileItem, and builds every row at once.
 * OnRetrieveVirtualItem then serves rows from that cache, and two helpers convert between
 * directory and list indices. OnDrawItem paints lazily fetched icons, red text for marked items
 * and a shaded box around the focused row. Insert, Space or Ctrl+click toggles marks,
 * GetSelectedNodes gathers the marked entries, and activation is raised through the fileActivate
 * event.
 */
namespace GALRALIX.X3E.CatManager
{
    using GALRALIX.Drawing;
    using GALRALIX.X2Core;
    using GALRALIX.X2Core.HFS;
    using GALRALIX.X3E.CatManager.Properties;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;

    internal class FileView : ListView
    {
        private FileItemHandler fileActivateHandler;
        /// <summary>
        /// Set only while HandlePaint passes a paint message to the base control; OnDrawItem draws
        /// nothing outside that window unless running on Mono.
        /// </summary>
        private bool m_inPaint;
        /// <summary>
        /// Alpha 90 scales the grey subtracted from each channel of a focused item's icon in
        /// DimImage.
        /// </summary>
        private Color imgDimColor = Color.FromArgb(90, 0x80, 0x80, 0x80);
        private StringFormat m_stringFormat;
        private SolidBrush m_backBrush;
        private HfsDirectory directory;
        private FileIconRetriever m_icoRetriever;

        /// <summary>
        /// The Synchronized attribute makes add and remove lock on this instance, so concurrent
        /// subscribers do not lose each other's delegates when combining.
        /// </summary>
        public event FileItemHandler fileActivate
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                fileActivateHandler = (FileItemHandler)Delegate.Combine(fileActivateHandler, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                fileActivateHandler = (FileItemHandler)Delegate.Remove(fileActivateHandler, value);
            }
        }

        public FileView()
        {
            // Replaces the base Items with the ItemList cache; base.Items is still used where the
            // list view's own lookup is needed.
            Items = new ItemList();
            OwnerDraw = true;
            MultiSelect = false;
            // In virtual mode the control asks for rows through OnRetrieveVirtualItem and
            // OnSearchForVirtualItem, and its row count comes only from VirtualListSize.
            VirtualMode = true;
            DoubleBuffered = true;
            m_stringFormat = new StringFormat(StringFormatFlags.FitBlackBox | StringFormatFlags.NoWrap);
            m_stringFormat.LineAlignment = System.Drawing.StringAlignment.Center;
            m_stringFormat.Trimming = System.Drawing.StringTrimming.None;
            m_backBrush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(64, 0x80, 0x80, 0x80));
            SmallImageList = new ImageList();
            m_icoRetriever = new FileIconRetriever();
            // The retriever is loaded here and unloaded in Dispose, so icons can be fetched for as
            // long as the view exists.
            m_icoRetriever.Load();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_icoRetriever.Unload();
                // Clearing the cache disposes the icon bitmaps held by every cached FileItem.
                Items.Clear();
            }
            base.Dispose(disposing);
        }

        public void ShowDirectory(HfsDirectory dir)
        {
            directory = dir;
            try { Clear(); } catch (InvalidOperationException) { } // Mono: Items.Clear() throws in virtual mode
            // One extra row holds the back link when there is a parent; for example 3 entries with
            // a parent gives 4 rows, row 0 being the back link.
            int totalItems = directory.count + ((directory.parent == null) ? 0 : 1);
            Items.Clear();
            // SetCapacity fills the cache with nulls, so the GetItem loop below creates each row,
            // and GetSelectedNodes can later read every Tag without a null check.
            Items.SetCapacity(totalItems);
            for (int i = 0; i < totalItems; i++)
            {
                GetItem(i);
            }
            // The size is set only after every row exists, so the control never requests a row the
            // cache lacks.
            VirtualListSize = totalItems;
            Invalidate();
        }

        protected override void WndProc(ref Message m)
        {
            switch (m.Msg)
            {
                // Message 8 is WM_KILLFOCUS; only OnLostFocus is raised and the base handling is
                // skipped.
                case 8:
                    OnLostFocus(EventArgs.Empty);
                    return;

                // Message 15 is WM_PAINT, routed through HandlePaint so that owner drawing happens
                // inside it.
                case 15:
                    if (!HandlePaint(ref m))
                    {
                        base.WndProc(ref m);
                    }
                    return;
            }
            base.WndProc(ref m);
        }

        private bool HandlePaint(ref Message m)
        {
            // The flag brackets the base paint call, since that call is what raises OnDrawItem for
            // the visible rows.
            m_inPaint = true;
            base.WndProc(ref m);
            m_inPaint = false;
            return true;
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ItemList Items { get; private set; }

        [Browsable(false)]
        public FileIconRetriever icons
        {
            get
            {
                return m_icoRetriever;
            }
        }

        [Browsable(false)]
        public FileItem selectedFileItem
        {
            get
            {
                if (selectedItem != null)
                {
                    // Every row's Tag is a FileItem, set in CreateItem or CreateBackLink.
                    return (FileItem)selectedItem.Tag;
                }
                return null;
            }
        }

        [Browsable(false)]
        public HfsNode selectedNode
        {
            get
            {
                FileItem selectedFileItem = this.selectedFileItem;
                // The back link's node is the parent directory, so it is not reported as a
                // selected node.
                if ((selectedFileItem == null) || selectedFileItem.isBackLink)
                {
                    return null;
                }
                return selectedFileItem.node;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public ListViewItem selectedItem
        {
            // The focused item serves as the selection; MultiSelect is off, and marks are kept
            // separately in FileItem.marked.
            get
            {
                return FocusedItem;
            }
        }

        /// <summary>
        /// Subtracts imgDimColor scaled by its own alpha from each channel: 90/255 ≈ 0.353, and 128
        /// × 0.353 truncates to 45, so a channel of 200 becomes 155 and one of 30 clamps to 0;
        /// fully transparent pixels are left as they are.
        /// </summary>
        private void DimImage(Point pt, ref Color color)
        {
            double number = ((double)imgDimColor.A) / 255.0;
            if (color.A > 0)
            {
                int r = color.R - ((byte)(imgDimColor.R * number));
                int g = color.G - ((byte)(imgDimColor.G * number));
                int b = color.B - ((byte)(imgDimColor.B * number));
                if (r > 0xff)
                {
                    r = 0xff;
                }
                if (g > 0xff)
                {
                    g = 0xff;
                }
                if (b > 0xff)
                {
                    b = 0xff;
                }
                if (r < 0)
                {
                    r = 0;
                }
                if (g < 0)
                {
                    g = 0;
                }
                if (b < 0)
                {
                    b = 0;
                }
                color = System.Drawing.Color.FromArgb(color.A, r, g, b);
            }
        }

        protected override void OnDrawItem(DrawListViewItemEventArgs e)
        {
            // Only the inner block draws; any other call to OnDrawItem paints nothing.
            if (m_inPaint || Type.GetType("Mono.Runtime") != null) // Mono draws items outside WM_PAINT
            {
                e.DrawBackground();
                Rectangle bounds = e.Bounds;
                bool focused = e.Item == e.Item.ListView.FocusedItem;
                FileItem tag = (FileItem)e.Item.Tag;
                // The icon is fetched once and cached as a bitmap on the FileItem; if no icon is
                // found the lookup repeats on each draw.
                if (tag.icon == null)
                {
                    Icon icon;
                    if (tag.isBackLink)
                    {
                        icon = Properties.Resources.up;
                    }
                    else
                    {
                        icon = m_icoRetriever.GetFileIcon(tag.node);
                    }
                    if (icon != null)
                    {
                        tag.icon = icon.ToBitmap();
                    }
                }
                if (tag.icon != null)
                {
                    Image image = tag.icon;
                    // Only the focused row gets a filtered image, and only that image is disposed
                    // after drawing, so the cached icon stays usable.
                    if (focused)
                    {
                        image = BitmapFilter.Process(image, new BitmapFilter.PixelHandler(DimImage));
                    }
                    // Copies the 16×16 area at the source's origin into a 16×16 cell at the row's
                    // top left.
                    e.Graphics.DrawImage(image, new Rectangle(bounds.X, bounds.Y, 0x10, 0x10), 0, 0, 0x10, 0x10, GraphicsUnit.Pixel);
                    if (focused)
                    {
                        image.Dispose();
                    }
                    // Text starts 18 pixels right of the row edge, leaving 16 for the icon and 2
                    // as a gap; rows without an icon keep full width.
                    int num = 0x12;
                    bounds.X += num;
                    bounds.Width -= num;
                }
                Brush brush = tag.marked ? Brushes.Red : SystemBrushes.WindowText;
                SizeF textSize = e.Graphics.MeasureString(e.Item.Text, Font, bounds.Location, m_stringFormat);
                e.Graphics.DrawString(e.Item.Text, Font, brush, bounds, m_stringFormat);
                // The full row bounds, including the icon, are remembered so InvertItemSelection
                // can repaint exactly this row.
                tag.rectangle = e.Bounds;
                if (focused)
                {
                    Rectangle rect = bounds;
                    // The box fits the text but never exceeds the space left of the row's right
                    // edge; the width and height are each one less so DrawRectangle's outline
                    // stays inside the bounds.
                    rect.Width = Math.Min((int)Math.Ceiling((double)textSize.Width), bounds.Width - 1);
                    rect.Height--;
                    // The back link has no text and measures zero wide, so it gets a box across
                    // the full remaining width.
                    if (rect.Width == 0)
                    {
                        rect.Width = bounds.Width - 1;
                    }
                    e.Graphics.FillRectangle(m_backBrush, rect);
                    e.Graphics.DrawRectangle(Pens.Black, rect);
                }
            }
        }

        protected override void OnItemActivate(EventArgs e)
        {
            // Passes the focused FileItem, which is null when nothing has focus.
            if (fileActivateHandler != null)
            {
                fileActivateHandler(this, selectedFileItem);
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Modifiers == Keys.None)
            {
                // Mirrors a file manager's marking keys: only without modifiers, the focused
                // item's mark toggles and a Down key is queued so focus moves to the next row.
                if (e.KeyCode == Keys.Insert || e.KeyCode == Keys.Space)
                {
                    e.Handled = true;
                    InvertItemSelection(selectedFileItem);
                    SendKeys.Send("{DOWN}");
                }
            }
            base.OnKeyDown(e);
        }

        private void InvertItemSelection(FileItem item)
        {
            // The back link can never be marked.
            if (item != null && !item.isBackLink)
            {
                item.marked = !item.marked;
                Invalidate(item.rectangle);
            }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            // Requires exactly Ctrl, so Ctrl+Shift+click does not toggle a mark.
            if (ModifierKeys == Keys.Control)
            {
                ListViewHitTestInfo info = HitTest(e.Location);
                ListViewItem item = info.Item;
                if (item != null)
                {
                    InvertItemSelection((FileItem)item.Tag);
                }
            }
        }

        public void SelectNode(HfsNode node)
        {
            // IndexOf gives a directory position; adding one when there is a parent converts it to
            // a list row, and -1 leaves the selection empty.
            int index = directory.IndexOf(node);
            if (index >= 0 && directory.parent != null)
            {
                index++;
            }
            SelectedIndices.Clear();
            if (index >= 0)
            {
                ListViewItem item = base.Items[index]; // the list view's own lookup gives the item its current index (Mono)
                item.Focused = true;
                item.Selected = true;
            }
        }

        /// <summary>
        /// Scans the cache by reference to the node, not by name, and returns the list view's own
        /// item at that row.
        /// </summary>
        public ListViewItem Find(HfsNode node)
        {
            for (int i = 0; i < Items.Count; i++)
            {
                if (object.ReferenceEquals(((FileItem)Items[i].Tag).node, node))
                {
                    return base.Items[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Creates rows on demand and stores them in the cache. With a parent, row 0 becomes the
        /// back link and row 2 maps to directory[1]; without one, row n maps to directory[n].
        /// </summary>
        private ListViewItem GetItem(int index)
        {
            ListViewItem item = Items[index];
            if (item == null)
            {
                int num = index - 1;
                if (directory.parent == null)
                {
                    num++;
                }
                if (num < 0)
                {
                    item = CreateBackLink();
                }
                else
                {
                    item = CreateItem(directory[num]);
                }
                // Writing through the indexer disposes any previous occupant's icon and grows the
                // cache if needed.
                Items[index] = item;
            }
            return item;
        }

        protected override void OnRetrieveVirtualItem(RetrieveVirtualItemEventArgs e)
        {
            e.Item = GetItem(e.ItemIndex);
        }

        private int HfsIndexToLvIndex(int index)
        {
            return (index + ((directory.parent == null) ? 0 : 1));
        }

        private int LvIndexToHfsIndex(int index)
        {
            return (index - ((directory.parent == null) ? 0 : 1));
        }

        protected override void OnSearchForVirtualItem(SearchForVirtualItemEventArgs e)
        {
            // Searching starts at the directory entry for the requested row; a negative result,
            // such as the back link row, is moved to the first entry.
            int index = LvIndexToHfsIndex(e.Index);
            if (index < 0)
            {
                index = 0;
            }
            for (; index < directory.count; index++)
            {
                HfsNode node = directory[index];
                // Matches a case-insensitive prefix of the entry name; if nothing matches from the
                // start point on, e.Index is not set here.
                if (node.name.ToLower().StartsWith(e.Text.ToLower()))
                {
                    e.Index = HfsIndexToLvIndex(index);
                    break;
                }
            }
        }

        private ListViewItem CreateItem(HfsNode node)
        {
            return new ListViewItem(node.name) { Tag = new FileItem(node) };
        }

        private ListViewItem CreateBackLink()
        {
            // The back link row has no text; the word-less label is handled by the focus box in
            // OnDrawItem.
            return new ListViewItem { Tag = new FileItem(directory.parent, true) };
        }

        public void Reload()
        {
            ShowDirectory(directory);
        }

        public void Remove(HfsNode node)
        {
            // The node is not used; the whole directory is rebuilt instead.
            Reload();
        }

        public List<FileItem> GetSelectedNodes()
        {
            List<FileItem> list = new List<FileItem>();
            // Relies on every row existing, which ShowDirectory ensures.
            for (int i = 0; i < VirtualListSize; i++)
            {
                FileItem tag = (FileItem)Items[i].Tag;
                if (tag.marked)
                {
                    list.Add(tag);
                }
            }
            // With no marks, the focused entry stands in for the selection unless it is the back
            // link; the result may be empty.
            if ((list.Count == 0) && ((selectedFileItem != null) && !selectedFileItem.isBackLink))
            {
                list.Add(selectedFileItem);
            }
            return list;
        }

        public void UpdateItem(HfsNode node)
        {
            int index = directory.IndexOf(node);
            // Looks at the row where the node now sits in the directory; a missing or different
            // row means the node is new there, so a fresh row is inserted and the virtual size
            // regrown.
            ListViewItem item = Items[HfsIndexToLvIndex(index)];
            if ((item == null) || !object.ReferenceEquals(((FileItem)item.Tag).node, node))
            {
                Items.InsertAt(HfsIndexToLvIndex(index), CreateItem(node));
                VirtualListSize = directory.count + ((directory.parent == null) ? 0 : 1);
            }
        }

        internal void RenameItem(ListViewItem listViewItem, string name)
        {
            HfsNode other = ((FileItem)listViewItem.Tag).node;
            // The item is renamed and moved only if its node is still in the directory, to the row
            // matching the node's current position; Refresh repaints at once.
            int index = directory.IndexOf(other);
            if (index != -1)
            {
                listViewItem.Text = name;
                Items.Remove(listViewItem);
                Items.InsertAt(HfsIndexToLvIndex(index), listViewItem);
                Refresh();
            }
        }

        public void RemoveItem(HfsNode node)
        {
            ListViewItem item = Find(node);
            if (item != null)
            {
                // Removes the row from the cache without disposing its icon, and sizes the view to
                // the cache's new count.
                Items.Remove(item);
                VirtualListSize = Items.Count;
            }
        }

        /// <summary>
        /// Per-row state: the node, a lazily created icon bitmap, the mark flag and the last drawn
        /// bounds. For the back link, node holds the parent directory.
        /// </summary>
        public class FileItem : IDisposable
        {
            public Image icon;
            public bool isBackLink;
            public bool marked;
            public HfsNode node;
            public Rectangle rectangle;

            public FileItem(HfsNode node)
            {
                this.node = node;
            }

            public FileItem(HfsNode node, bool isBackLink)
            {
                this.node = node;
                this.isBackLink = isBackLink;
            }

            /// <summary>
            /// Frees only the icon; the node is not owned by the item.
            /// </summary>
            public void Dispose()
            {
                if (icon != null)
                {
                    icon.Dispose();
                }
                icon = null;
            }
        }

        public delegate void FileItemHandler(object sender, FileView.FileItem item);

        /// <summary>
        /// Row cache indexed by list row; empty slots are null until GetItem fills them.
        /// </summary>
        public class ItemList : IDisposable, IEnumerable<ListViewItem>, IEnumerable
        {
            private List<ListViewItem> list = new List<ListViewItem>();

            /// <summary>
            /// Resets the list to exactly size null slots, disposing the icons of any old items
            /// first.
            /// </summary>
            public void SetCapacity(int size)
            {
                if (size > list.Capacity)
                {
                    list.Capacity = size;
                }
                Clear();
                while (size-- > 0)
                {
                    list.Add(null);
                }
            }

            void IDisposable.Dispose()
            {
                Clear();
            }

            public void Clear()
            {
                if (list != null)
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        Free(list[i]);
                    }
                    list.Clear();
                }
            }

            public ListViewItem this[int index]
            {
                get
                {
                    // Reading past the end returns null rather than throwing, which GetItem treats
                    // as a row still to create.
                    if (index >= list.Count)
                    {
                        return null;
                    }
                    return list[index];
                }
                set
                {
                    // Writing past the end pads with nulls so any row index can be assigned.
                    while (index >= list.Count)
                    {
                        list.Add(null);
                    }
                    Free(list[index]);
                    list[index] = value;
                }
            }

            private void Free(ListViewItem i)
            {
                if (i != null)
                {
                    FileItem tag = (FileItem)i.Tag;
                    tag.Dispose();
                }
            }

            public int Count
            {
                get
                {
                    return list.Count;
                }
            }

            /// <summary>
            /// Insert and Remove shift later rows and do not dispose anything, unlike the indexer
            /// and Clear.
            /// </summary>
            public void InsertAt(int index, ListViewItem item)
            {
                list.Insert(index, item);
            }

            public void Remove(ListViewItem listViewItem)
            {
                list.Remove(listViewItem);
            }

            public IEnumerator<ListViewItem> GetEnumerator()
            {
                return list.GetEnumerator();
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }
        }
    }
}
