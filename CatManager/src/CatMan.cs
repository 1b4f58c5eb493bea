/*
 * Browses an HFS file system, either a single catalog or a merged virtual one, one directory at a
 * time, and runs commands on the selected entries: open, open with a chosen plugin, rename,
 * delete, create directory, extract, view as text, mark by mask and find. Copy, paste and drag and
 * drop all share one path: CreateDataObject stores the selected nodes in m_pendingDragDropInfo,
 * and the data object's callbacks build file descriptors and content streams from them on request;
 * incoming data becomes a UniversalFileDescriptor list that is handed to FileOperations. Init must
 * run after construction and before OpenFileSystem, because most commands read m_editor and
 * m_settings, which Init sets. Background file operations report back through
 * FileOperationCompleted, which moves to the UI thread and updates the list only for the directory
 * on screen. Term saves the last directory and waits for running operations to finish.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using GALRALIX.Win32;
using GALRALIX.Drawing;
using GALRALIX.Text;
using GALRALIX.X2Core.HFS;
using GALRALIX.X2Core.X2FD;
using GALRALIX.X3E;
using static GALRALIX.X3E.Resources;
using GALRALIX.X3E.CatManager.Settings;
using GALRALIX.X3E.CatManager.Properties;

using HfsNode = GALRALIX.X2Core.HFS.HfsNode;
using HfsDirectory = GALRALIX.X2Core.HFS.HfsDirectory;
using HfsFile = GALRALIX.X2Core.HFS.HfsFile;

using FileInfoPoCO = GALRALIX.X2Core.X2FD.FileInfo;
using Exception = System.Exception;

namespace GALRALIX.X3E.CatManager
{
    using Drawing = System.Drawing;
    using Action = Action;

    internal partial class CatMan : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Written into outgoing data objects as the full path of the source directory, so that
        /// CanDataBeDropped can refuse a drop back into the same directory.
        /// </summary>
        const string DATAFORMAT_PATH = "X3E2 CatManager path";
        /// <summary>
        /// The receiving side writes "raw" here (OnDragOver, DataObjectRetrieveFileContent) to ask
        /// for stored, not decoded, content. RetrieveFileDescriptors reads it without regard to
        /// case and clears it once the request is honored.
        /// </summary>
        const string DATAFORMAT_PREFFERED_TRANSFER = "X3E2 CatManager preffered transfer";
        /// <summary>
        /// The source sets this to "raw" when it serves raw content.
        /// GetFileDescriptorsFromDataObject reads it into rawMode, which makes the add step skip
        /// its dialog and never compress.
        /// </summary>
        const string DATAFORMAT_TRANSFER_USED = "X3E2 CatManager transfer used";
        
        /// <summary>
        /// Set by Init; null until then, and nearly every command reads it.
        /// </summary>
        IX3Editor               m_editor;
        Hfs                     m_fs;
        /// <summary>
        /// Directory on screen. Change it only through currentDir so that the list, the label and
        /// the caption are refreshed together.
        /// </summary>
        HfsDirectory            m_dir;
        FileOperations          m_fileOps;
        Settings.Settings       m_settings;
        PostProcessFilter       m_postProcess;
        /// <summary>
        /// Where the left button last went down, in list coordinates; this is the origin for the
        /// drag threshold in fileView_MouseMove.
        /// </summary>
        Point                   m_lastClickPos;
        /// <summary>
        /// Last selection reported to listeners; kept so SelectedNodeChanged fires only when the
        /// node actually changes.
        /// </summary>
        HfsNode                 m_selectedNode;
        /// <summary>
        /// Strip that subscribers filled while the menu was open. It is merged into contextMenu and
        /// must be un-merged in contextMenu_Closed, or its items would pile up on later openings.
        /// </summary>
        ContextMenuStrip        m_menuExtender;

        /// <summary>
        /// Raised by the selectedNode setter with the new node, which may be null when nothing is
        /// focused.
        /// </summary>
        public event Action<Object, HfsNode> SelectedNodeChanged;
        /// <summary>
        /// Raised on every context menu opening that is not cancelled; items that handlers add to
        /// the strip in the arguments show up at the end of the menu.
        /// </summary>
        public event EventHandler<ContextMenuArgs> ContextMenuOpening;

        /// <summary>
        /// Root of the open file system. Refresh may replace it with a freshly built instance.
        /// </summary>
        public Hfs fileSystem
        {
            get { return m_fs;  }
        }

        /// <summary>
        /// The setter maps null to the root (m_fs serves as the root directory) and skips the
        /// redraw when the same directory object is assigned again. Any other value is stored and
        /// then shown by ShowFS.
        /// </summary>
        private HfsDirectory currentDir
        {
            get
            {
                return m_dir;
            }
            set
            {
                if(null == value)
                {
                    value = m_fs;
                }

                if(m_dir == value)
                {
                    return;
                }
                m_dir = value;
                ShowFS(m_dir);
            }
        }

        /// <summary>
        /// Setting a different node raises SelectedNodeChanged; setting the same node again raises
        /// nothing.
        /// </summary>
        private HfsNode selectedNode
        {
            get
            {
                return m_selectedNode;
            }
            set
            {
                if(m_selectedNode == value)
                {
                    return;
                }
                m_selectedNode = value;
                OnSelectedNodeChanged(value);
            }
        }

        /// <summary>
        /// Only builds the controls and the FileOperations helper and wires up its events;
        /// editor-dependent setup is deferred to Init.
        /// </summary>
        public CatMan()
        {
            InitializeComponent();
            toolTip1.SetToolTip(lblDir, "Click to change current location.");
           
            m_fileOps               = new FileOperations();
            m_fileOps.control       = this;
            m_fileOps.AsyncOperationStart += new FileOperations.AsyncOperationHandler(AsyncOperationStart);
            m_fileOps.AsyncOperationEnd += new FileOperations.AsyncOperationHandler(AsyncOperationEnd);
            m_fileOps.FileOperationCompleted += new FileOperations.FileOperationHandler(FileOperationCompleted);
        }

        /// <summary>
        /// Order matters: Settings and PostProcessFilter both need the editor, and the Open With
        /// submenu is built once here from the components the editor lists at this moment.
        /// </summary>
        public void Init(IX3Editor editor)
        {
            m_editor                = editor;
            m_settings              = new Settings.Settings(editor);
            m_postProcess           = new PostProcessFilter(m_fileOps, m_editor);
            m_fileOps.icon          = m_editor.tabIcon;

            CreateOpenWithMenu(openWithToolStripMenuItem);
            AssignIcons();
            editor.GameDataChanged += new Action(OnGameDataChanged);
        }

        /// <summary>
        /// Removes the handler added in Init; a new delegate with the same target and method
        /// compares equal, so the removal matches.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if(disposing)
            {
                m_editor.GameDataChanged -= new Action(OnGameDataChanged);
                m_postProcess.Dispose();
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// An empty string is stored when no directory is open, and NavigateToLastDirectory later
        /// ignores it.
        /// </summary>
        public void Term()
        {
            m_editor.settings.currentUserRoot.SetValue(@"LastDirectory", null != currentDir ? currentDir.GetFullPath(true) : @"");

            // After cancelling, messages are pumped until the helper is idle.
            // FileOperationCompleted uses Invoke to get back onto this thread, so waiting without
            // pumping could never end.
            m_fileOps.Cancel();
            while(m_fileOps.Busy)
            {
                Application.DoEvents();
            }
            m_fileOps.Dispose();
            if(null != m_fs) m_fs.UnlockSource();

            // A copy is iterated because each Close raises FormClosed, whose handler removes the
            // form from m_openedFindForms.
            List<Form> openedFindForms = new List<Form>(m_openedFindForms);
            openedFindForms.ForEach(i => { i.Close(); });
        }

        /// <summary>
        /// The label shows the file-system file name plus the path; for example, name "data\01.cat"
        /// and path "scripts" give "01.cat:\scripts". The editor caption uses the full name and
        /// appends ": path" only below the root.
        /// </summary>
        private void ShowFS(HfsDirectory dir)
        {
            if(null == dir)
            {
                throw new ArgumentNullException(@"dir");
            }

            string fullPath = dir.GetFullPath(true);
            lblDir.Text = String.Format(@"{0}:\{1}", System.IO.Path.GetFileName(m_fs.name), fullPath);

            StringBuilder sb = new StringBuilder(m_fs.name, 32);
            if(!String.IsNullOrEmpty(fullPath))
            {
                sb.Append(@": ");
                sb.Append(fullPath);
            }
            m_editor.caption = sb.ToString();

            // The list is rebuilt first; the focus on the first item and the selection sync
            // afterwards depend on the new items.
            fileView.ShowDirectory(dir);

            if(fileView.Items.Count > 0)
            {
                fileView.Items[0].Focused = true;
            }

            // Keeps selectedNode in step with the rebuilt list, raising SelectedNodeChanged if the
            // focused node differs.
            selectedNode = fileView.selectedNode;
        }

        protected virtual void OnSelectedNodeChanged(HfsNode node)
        {
            if(null != SelectedNodeChanged)
            {
                SelectedNodeChanged(this, node);
            }
        }

        /// <summary>
        /// Builds a new list on each read, so callers get a snapshot of the current selection.
        /// </summary>
        public IEnumerable<HfsNode> selectedNodes
        {
            get
            {
                return GetSelectedNodes();
            }
        }

        /// <summary>
        /// Unwraps the view's FileItem entries into their nodes, keeping the view's order.
        /// </summary>
        private List<HfsNode> GetSelectedNodes()
        {
            var items = fileView.GetSelectedNodes();
            var list = new List<HfsNode>(items.Count);
            items.ForEach(i => { list.Add(i.node); });
            return list;
        }

        /// <summary>
        /// Linear search by plugin ID; returns null when no component matches, which ExtractFiles
        /// passes through to its dialog.
        /// </summary>
        private IX3ComponentInfo FindComponent(string name)
        {
            foreach(IX3ComponentInfo info in m_editor.components)
            {
                if(info.pluginID == name)
                {
                    return info;
                }
            }
            return null;
        }

        #region Commands
        private List<FileView.FileItem> GetSelectedItems()
        {
            return fileView.GetSelectedNodes();
        }

        /// <summary>
        /// The back-link entry stands for the parent directory; every other item is opened.
        /// </summary>
        private void fileView_fileActivate(object sender, FileView.FileItem item)
        {
            if(item.isBackLink)
            {
                GoToParentDir();
                return;
            }
            OpenNode(item.node);
        }

        /// <summary>
        /// Plain keys: Delete, F2 rename, F3 view, F5 extract, F7 new directory, Backspace up one
        /// level, numpad +/- mark or unmark by mask. The numpad keys also suppress the key press so
        /// the character never reaches the list.
        /// </summary>
        private void fileView_KeyDown(object sender, KeyEventArgs e)
        {
            Keys key = e.KeyCode;
            if(Keys.None == e.Modifiers)
            {
                switch(key)
                {
                case Keys.Delete:       Delete();           e.Handled = true; break;
                case Keys.F2:           RenameFile();       e.Handled = true; break;
                case Keys.F3:           ViewFile();         e.Handled = true; break;
                case Keys.F7:           CreateDirectory();  e.Handled = true; break;
                case Keys.F5:           ExtractFiles();     e.Handled = true; break;
                case Keys.Back:
                    e.Handled = true;
                    if(Keys.Control == e.Modifiers)
                    {
                        currentDir = m_fs;
                    }
                    else if(Keys.None == e.Modifiers)
                    {
                        GoToParentDir();
                    }
                    break;
                case Keys.Add:          SelectFilesByMask();        e.SuppressKeyPress = e.Handled = true;    break;
                case Keys.Subtract:     UnselectFilesByMask();      e.SuppressKeyPress = e.Handled = true;    break;
                default:
                    break;
                }
            }
            else if(Keys.Control == e.Modifiers)
            {
                switch(key)
                {
                case Keys.A:            SelectFiles();      break;
                case Keys.C:            CopyToClipboard();  break;
                case Keys.V:            PasteFromClipboard();   break;
                case Keys.F:            ShowFind();             break;
                case Keys.B:            break;
                case Keys.Back:         currentDir = m_fs;      break;
                case Keys.R:            Refresh();  break;
                default:
                    break;
                }
            }
            else if(Keys.Alt == e.Modifiers)
            {
                if(Keys.Return == e.KeyCode)
                {
                    ShowProperties();
                    e.Handled = e.SuppressKeyPress = true;
                }
            }
        }

        /// <summary>
        /// Only a left press records an origin; other buttons leave the last origin in place.
        /// </summary>
        private void fileView_MouseDown(object sender, MouseEventArgs e)
        {
            if(0 != (e.Button & MouseButtons.Left))
            {
                m_lastClickPos = new Point(e.X, e.Y);
            }
        }

        /// <summary>
        /// A drag starts once the pointer has moved more than 3 pixels on either axis with the left
        /// button held. For example, a press at (10,10) and a move to (14,10) give |4| &gt; 3, so
        /// the drag begins. A stored origin of (0,0) is treated as no press.
        /// </summary>
        private void fileView_MouseMove(object sender, MouseEventArgs e)
        {
            if(MouseButtons.Left == e.Button && Point.Empty != m_lastClickPos)
            {
                if(Math.Abs(e.X - m_lastClickPos.X) > 3 || Math.Abs(e.Y - m_lastClickPos.Y) > 3)
                {
                    BeginDragDrop();
                }
            }
        }

        private void fileView_SelectedIndexChanged(object sender, EventArgs e)
        {
            selectedNode = fileView.selectedNode;
        }

        /// <summary>
        /// At the root, parent is null and nothing happens. After moving up, the directory just
        /// left is selected so it stays in view.
        /// </summary>
        private void GoToParentDir()
        {
            HfsDirectory dir = currentDir;
            if(null != dir.parent)
            {
                currentDir = dir.parent;
                fileView.SelectNode(dir);
            }
        }

        private void OpenNode(HfsNode node)
        {
            OpenNode(node, null);
        }

        /// <summary>
        /// Directories are navigated into and never sent to the editor. Files are opened by their
        /// physical name, with pluginID null when the one-argument overload is used.
        /// </summary>
        private void OpenNode(HfsNode node, string pluginID)
        {
            if(HfsNodeType.Directory == node.type)
            {
                currentDir = node as HfsDirectory;
                return;
            }
            m_editor.OpenFile(((HfsFile)node).physicalName, pluginID);
        }

        public void SelectFilesByMask()
        {
            SelectFilesByMask(false);
        }

        /// <summary>
        /// The last mask is kept in user settings under "SelectFilesMask" ("*.*" at first) and is
        /// saved before matching. Marking only adds marks, and unmarking only clears matching
        /// marked items. For example, with a.txt and b.pck both marked, unmarking "*.txt" leaves
        /// only b.pck marked.
        /// </summary>
        private void SelectFilesByMask(bool unselect)
        {
            NameDialog dialog = new NameDialog();
            string title = unselect ? "Unselect" : "Select";
            string mask = m_editor.settings.currentUserRoot.GetStringValue("SelectFilesMask", "*.*");
            if(DialogResult.OK != dialog.ShowDialog(this, title, title + " the files", mask, null))
            {
                return;
            }
            m_editor.settings.currentUserRoot.SetValue("SelectFilesMask", dialog.value);

            Wildcard w = new Wildcard(dialog.value);
            
            Action<FileView.FileItem> pred;
            if(unselect)
            {
                pred = item =>
                {
                    if(item.marked)
                    {
                        item.marked = !(w.IsFileNameMatch(item.node.name));
                    }
                };
            }
            else
            {
                pred = item =>
                {
                    item.marked = item.marked || w.IsFileNameMatch(item.node.name);
                };
            }

            ForEachFile(pred);
        }

        public void UnselectFilesByMask()
        {
            SelectFilesByMask(true);
        }

        public void SelectFiles()
        {
            ForEachFile(item => { item.marked = true; });
        }

        /// <summary>
        /// The back link is skipped, so bulk marking never touches it. The list is repainted
        /// afterwards because marks change item state without any list event.
        /// </summary>
        private void ForEachFile(Action<FileView.FileItem> pred)
        {
            FileView.FileItem item;
            foreach(ListViewItem i in fileView.Items)
            {
                item = (FileView.FileItem)i.Tag;
                if(!item.isBackLink)
                {
                    pred(item);
                }
            }
            fileView.Invalidate();
        }

        /// <summary>
        /// The clipboard keeps the data object, but the descriptors and contents it gives out come
        /// from m_pendingDragDropInfo, which the next CreateDataObject (another copy or a drag)
        /// replaces.
        /// </summary>
        public void CopyToClipboard()
        {
            EnhancedDataObject data = CreateDataObject();
            Clipboard.Clear();
            Clipboard.SetDataObject(data);
            data.SetData(RetrieveFileDescriptors); // Mono asked for the descriptors at once: they are made again on paste
            s_copied = data;
        }

        // Mono's clipboard keeps none of the formats of these data objects: the files copied last are taken from
        // here while the clipboard holds nothing else
        static EnhancedDataObject s_copied;

        /// <summary>
        /// Falls back to s_copied only when the clipboard returns no data object at all.
        /// </summary>
        private static IDataObject GetClipboardData()
        {
            IDataObject obj = Clipboard.GetDataObject();
            return obj ?? s_copied;
        }

        public void PasteFromClipboard()
        {
            IDataObject dataObject = GetClipboardData();
            PasteFromDataObject(dataObject);
        }

        /// <summary>
        /// Virtual file content (group descriptor plus FileContents) is tried first, as clipboard
        /// data; plain file paths (FileDrop) are tried only when none is found. Both paths add
        /// asynchronously, and any exception is shown to the user and not rethrown.
        /// </summary>
        private void PasteFromDataObject(IDataObject obj)
        {
            if(null == obj)
            {
                return;
            }

            try
            {
                if(!DataObjectRetrieveFileContent(new MyDataObject(obj, true), currentDir, true))
                {
                    DataObjectRetrieveFileDrop(obj, currentDir, true);
                }
            }
            catch(Exception ex)
            {
                MessageBox.Show(this, string.Format("Error pasting data from clipboard:\n\n{0}", ex.Message), m_editor.plugin.pluginName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        private void DumpDataObjectFormats(IDataObject obj)
        {
            StringBuilder sb = new StringBuilder();

            foreach(var format in obj.GetFormats())
            {
                sb.AppendLine(format);
            }
            MessageBox.Show(sb.ToString());
        }

        /// <summary>
        /// Every find window still open; Term closes them, and each removes itself here when
        /// closed.
        /// </summary>
        private List<Form> m_openedFindForms = new List<Form>();
        /// <summary>
        /// Each call opens a new, modeless find window that starts in the current directory and is
        /// owned by this control.
        /// </summary>
        public void ShowFind()
        {
            FindWindow wnd = new FindWindow(m_editor.settings, m_fs, currentDir);
            m_openedFindForms.Add(wnd);
            wnd.FileFocused += OnFocusOnFile;
            wnd.FormClosed += delegate(object sender, FormClosedEventArgs args)
            {
                FindWindow form = (FindWindow)sender;
                form.FileFocused -= OnFocusOnFile;
                m_openedFindForms.Remove(form);
            };
            wnd.Show(this);
        }

        /// <summary>
        /// The dialog may rename the node. After OK, the view item takes the node's current name
        /// and is selected again; Cancel leaves the view untouched.
        /// </summary>
        public void ShowProperties()
        {
            if(null == fileView.selectedFileItem)
            {
                return;
            }

            FileProperties form = new FileProperties();
            HfsNode selectedNode = fileView.selectedFileItem.node;
            if(DialogResult.OK != form.ShowDialog(this, fileView.icons, selectedNode))
            {
                return;
            }

            fileView.RenameItem(fileView.selectedItem, selectedNode.name);
            fileView.SelectNode(selectedNode);
        }

        /// <summary>
        /// A node with no parent lies in the root. Changing the directory rebuilds the list before
        /// the item is looked up. The find window is then minimized so the focused item can be
        /// seen.
        /// </summary>
        private void OnFocusOnFile(object sender, HfsNode file)
        {
            HfsDirectory parent = file.parent == null ? m_fs : file.parent;
            currentDir = parent;
            ListViewItem item = fileView.Find(file);
            if(item == null)
            {
                return;
            }
            item.Focused = true;
            item.EnsureVisible();
            ((Form)sender).WindowState = FormWindowState.Minimized;
        }

        /// <summary>
        /// Everything up to and including the first ':' is dropped, so "01.cat:\scripts" becomes
        /// "\scripts"; an empty result becomes "\", meaning the root. Only the left button
        /// navigates.
        /// </summary>
        private void lblDir_TextClick(object sender, DirectoryLabel.ClickArguments args)
        {
            DirectoryLabel label = (DirectoryLabel)sender;
            DirectoryLabel.ClickArguments a = (DirectoryLabel.ClickArguments)args;

            if(a.button == MouseButtons.Left)
            {
                string path = a.text;
                int idx = path.IndexOf(@":");
                if(0 <= idx)
                {
                    path = path.Substring(idx + 1);
                }
                if(0 == path.Length)
                {
                    path = @"\";
                }
                ChangeDir(path);
            }
        }

        private bool ChangeDir(string path)
        {
            return ChangeDir(path, true);
        }

        /// <summary>
        /// Returns whether a directory was found. When the path ends in a file, the file's
        /// directory is entered. A failed lookup is reported in a message box only when showError
        /// is set.
        /// </summary>
        private bool ChangeDir(string path, bool showError)
        {
            HfsFile file;
            HfsDirectory dir = GetDirFromPath(path, out file);

            if(null != dir)
            {
                currentDir = dir;
            }
            else if(showError)
            {
                MessageBox.Show(this, String.Format("Path '{0}' not found.", path), m_editor.plugin.pluginName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }

            return null != dir;
        }

        /// <summary>
        /// Walks from the root, splitting on backslashes; an empty first part (leading "\") and an
        /// empty last part (trailing "\") are skipped. For example, "\scripts\a.txt" gives ["",
        /// "scripts", "a.txt"], which returns scripts with file = a.txt, and "\" gives the root. A
        /// null or empty path, or any name not found, returns null.
        /// </summary>
        private HfsDirectory GetDirFromPath(string path, out HfsFile file)
        {
            file = null;
            if(String.IsNullOrEmpty(path))
            {
                return null;
            }

            if(0 == path.Length)
            {
                return currentDir;
            }
            string[] names = path.Split('\\');
            HfsNode node;
            
            HfsDirectory dir = m_fs;
            for(int i = 0; i < names.Length; ++i)
            {
                string name = names[i];
                if(0 == i && 0 == name.Length)
                {
                    continue;
                }
                if(i == names.Length - 1 && 0 == name.Length)
                {
                    continue;
                }
                node = dir.FindFirst(names[i]);
                if(null == node)
                {
                    return null;
                }
                if(HfsNodeType.Directory == node.type)
                {
                    dir = (HfsDirectory)node;
                }
                else if((i == names.Length - 1) && (HfsNodeType.File == node.type))
                {
                    file = (HfsFile)node;
                    break;
                }
            }
            return dir;
        }
        #endregion

        /// <summary>
        /// The menu is cancelled when the focused item is the back link. On a read-only file system
        /// every item that changes the catalog is disabled, and Paste is enabled only when the
        /// clipboard (or s_copied) holds files.
        /// </summary>
        private void OnContextMenuOpeningCore(object sender, CancelEventArgs e)
        {
            bool hasConstraintReadOnly = (0 != (m_fs.constraints & HfsConstraints.ReadOnly));

            e.Cancel = (null != fileView.selectedFileItem) && fileView.selectedFileItem.isBackLink;
            if(e.Cancel)
            {
                return;
            }

            bool hasSelectedNode = (null != fileView.selectedNode);

            renameToolStripMenuItem.Enabled = hasSelectedNode && !hasConstraintReadOnly;
            deleteToolStripMenuItem.Enabled = hasSelectedNode && !hasConstraintReadOnly;
            createDirectoryToolStripMenuItem.Enabled = !hasConstraintReadOnly;
            openToolStripMenuItem.Enabled    = hasSelectedNode;
            propertiesToolStripMenuItem.Enabled = hasSelectedNode;
            pasteToolStripMenuItem.Enabled = DataObjectContainsFiles(GetClipboardData());
            copyToolStripMenuItem.Enabled = hasSelectedNode;
            // Open With applies only to files, never to directories.
            openWithToolStripMenuItem.Enabled = fileView.selectedNode as HfsFile != null;

            OnContextMenuOpening((ContextMenuStrip)sender, fileView.selectedNode);
        }

        /// <summary>
        /// A fresh strip is made on each opening and kept only when handlers added items. A
        /// separator is placed first unless a handler already put one there, keeping the extra
        /// items apart from the built-in ones.
        /// </summary>
        private void OnContextMenuOpening(ContextMenuStrip menu, HfsNode node)
        {
            if(ContextMenuOpening == null)
            {
                return;
            }
            m_menuExtender = new ContextMenuStrip();
            ContextMenuOpening(this, new ContextMenuArgs(m_menuExtender, node));
            if(m_menuExtender.Items.Count > 0)
            {
                if(!(m_menuExtender.Items[0] is ToolStripSeparator))
                {
                    m_menuExtender.Items.Insert(0, new ToolStripSeparator());
                }
                System.Windows.Forms.ToolStripManager.Merge(m_menuExtender, menu);
            }
            else
            {
                m_menuExtender = null;
            }
        }

        /// <summary>
        /// Reverting the merge restores the built-in items before the next opening; the field is
        /// cleared whether or not a merge happened.
        /// </summary>
        private void contextMenu_Closed(object sender, ToolStripDropDownClosedEventArgs e)
        {
            if(m_menuExtender != null)
            {
                System.Windows.Forms.ToolStripManager.RevertMerge(contextMenu, m_menuExtender);
            }
            m_menuExtender = null;
        }

        /// <summary>
        /// The current path is saved first, because the file system is rebuilt: a single catalog is
        /// re-read from its file, and the "VFS" system is replaced by the editor's current one. If
        /// the saved path no longer names a directory, FindPath yields null and the root is shown.
        /// </summary>
        public void Refresh()
        {
            string dirPath = currentDir.GetFullPath(true);
            if(m_fs.hasSingleSource)
            {
                m_fs = HfsBuilder.CreateFromCatalog(m_fs.name);
            }
            else if(m_fs.name == "VFS")
            {
                m_fs = m_editor.fileSystem;
            }

            HfsDirectory dir = m_fs.FindPath(dirPath) as HfsDirectory;
            currentDir = dir;
        }

        /// <summary>
        /// May be raised on a worker thread; Invoke re-enters this method on the UI thread and
        /// blocks until it has run. Changes outside the directory on screen are ignored, and only
        /// add and delete operations touch the list.
        /// </summary>
        private void FileOperationCompleted(HfsDirectory parent, HfsNode node, FileOperations.OperationType operation)
        {
            if(InvokeRequired)
            {
                Invoke(new FileOperations.FileOperationHandler(FileOperationCompleted), new object[] {parent, node, operation});
                return;
            }
            
            if(parent != currentDir)
            {
                return;
            }

            if(FileOperations.OperationType.add == operation)
            {
                fileView.UpdateItem(node);
            }
            else if(FileOperations.OperationType.delete == operation)
            {
                fileView.RemoveItem(node);
            }
        }

        private void AsyncOperationStart(FileOperations.OperationType operation)
        {
        }

        private void AsyncOperationEnd(FileOperations.OperationType operation)
        {
        }

        /// <summary>
        /// Flips the mark on every item except the back link.
        /// </summary>
        public void InvertSelection()
        {
            ForEachFile(node =>
            {
                node.marked = !node.marked;
            });
        }

        /// <summary>
        /// Failure to find the saved path is silent, so the root shown by OpenFileSystem stays.
        /// </summary>
        private void NavigateToLastDirectory()
        {
            string dirPath = m_editor.settings.currentUserRoot.GetStringValue(@"LastDirectory");
            ChangeDir(dirPath, false);
        }

        /// <summary>
        /// All icons are scaled to the editor's menu icon size.
        /// </summary>
        private void AssignIcons()
        {
            Size size = m_editor.settings.iconSizeMenu;
            pasteToolStripMenuItem.Image        = Paste.ToImage(size);
            copyToolStripMenuItem.Image         = Copy.ToImage(size);
            createDirectoryToolStripMenuItem.Image = ImageOperations.ImageFromIcon(Properties.Resources.folder_new, size);
            propertiesToolStripMenuItem.Image   = ImageOperations.ImageFromIcon(Properties.Resources.document_properties, size);
            deleteToolStripMenuItem.Image       = GALRALIX.X3E.Resources.Delete.ToImage(size);
        }

        /// <summary>
        /// Lists only components that declare the open feature, sorted by name without regard to
        /// case. Each item's Tag holds the component info that OpenWithPluginClicked reads.
        /// </summary>
        private void CreateOpenWithMenu(ToolStripMenuItem parent)
        {
            List<IX3ComponentInfo> components = new List<IX3ComponentInfo>();
            foreach(IX3ComponentInfo component in m_editor.components)
            {
                if(0 != (component.features & PluginFeatures.open))
                {
                    components.Add(component);
                }
            }

            components.Sort((a, b) => { return string.Compare(a.pluginName, b.pluginName, true); });

            components.ForEach(delegate(IX3ComponentInfo i)
            {
                ToolStripMenuItem item = new ToolStripMenuItem(i.pluginName, null, new EventHandler(OpenWithPluginClicked));
                item.Tag = i;
                if(i.pluginIcon != null)
                {
                    item.Image = ImageOperations.ImageFromIcon(i.pluginIcon, m_editor.settings.iconSizeMenu);
                }
                parent.DropDownItems.Add(item);
            });
        }

        /// <summary>
        /// Opens the last node reported through selectedNode with the plugin stored in the clicked
        /// item's Tag.
        /// </summary>
        private void OpenWithPluginClicked(object sender, EventArgs e)
        {
            IX3ComponentInfo info = (IX3ComponentInfo)((ToolStripMenuItem)sender).Tag;
            OpenNode(selectedNode, info.pluginID);
        }

        #region methods
        /// <summary>
        /// currentDir = null resolves to the new root and shows it, after which the last saved
        /// directory is tried.
        /// </summary>
        public void OpenFileSystem(Hfs hfs)
        {
            m_fs = hfs;
            currentDir = null;
            NavigateToLastDirectory();
        }

        /// <summary>
        /// Does nothing when no item is selected.
        /// </summary>
        public void OpenNode()
        {
            if(fileView.selectedFileItem != null)
            {
                OpenNode(fileView.selectedFileItem.node);
            }
        }
        #endregion methods

        #region control_events
        private void fileView_DragDrop(object sender, DragEventArgs e)
        {
            OnDragDrop(sender, e);
        }

        private void fileView_DragEnter(object sender, DragEventArgs e)
        {
            OnDragEnter(sender, e);
        }

        private void fileView_DragLeave(object sender, EventArgs e)
        {
            OnDragLeave(sender, e);
        }

        private void openToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenNode();
        }

        private void createDirectoryToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CreateDirectory();
        }

        private void renameToolStripMenuItem_Click(object sender, EventArgs e)
        {
            RenameFile();
        }

        private void deleteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Delete();
        }

        private void copyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CopyToClipboard();
        }

        private void pasteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            PasteFromClipboard();
        }

        private void propertiesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ShowProperties();
        }
        #endregion control_events

        #region events
        /// <summary>
        /// Only merged file systems follow the editor's game data; a single-catalog view is left
        /// alone.
        /// </summary>
        private void OnGameDataChanged()
        {
            if((null != m_fs) && !m_fs.hasSingleSource)
            {
                Refresh();
            }
        }

        private void fileView_DragOver(object sender, DragEventArgs e)
        {
            OnDragOver(sender, e);
        }

        private void fileView_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            OnQueryContinueDrag(sender, e);
        }
        #endregion
        #region commands
        /// <summary>
        /// Adds disk files by name to the current directory, showing the add dialog.
        /// </summary>
        public void AddFilesToCatalog(string[] files, bool asynchronous)
        {
            AddFilesToCatalog(FileDescriptorListFromNames(files), currentDir, asynchronous);
        }

        private void AddFilesToCatalog(List<UniversalFileDescriptor> files, HfsDirectory destination, bool asynchronous)
        {
            AddFilesToCatalog(files, destination, asynchronous, false);
        }

        /// <summary>
        /// With noDialog (set for raw transfers), a fixed preset is used: never compress, ask
        /// before overwriting. Either preset is saved as the user's add preset before the copy
        /// starts. For the root, dirTo is null, so the title's path is just "\".
        /// </summary>
        private void AddFilesToCatalog(IEnumerable<UniversalFileDescriptor> files, HfsDirectory destination, bool asynchronous, bool noDialog)
        {
            FileOperations.AddFilesPreset preset;

            if(noDialog)
            {
                preset = new FileOperations.AddFilesPreset();
                preset.compressionPolicy = FileOperations.CompressionPolicy.never;
                preset.overwritePolicy = FileOperations.OverwritePolicy.ask;
            }
            else
            {
                preset = m_settings.LoadAddFilesPreset();
                AddFilesDialog dialog = new AddFilesDialog();
                string dirTo = (destination is Hfs) ? null : destination.GetFullPath(true);
                string title = string.Format("Add {0} to '\\{1}'", FileNameFormatter.GetNameForFiles(files), dirTo);
                if(dialog.ShowDialog(this, title, ref preset) != DialogResult.OK)
                {
                    return;
                }
            }

            m_settings.SaveAddFilesPreset(preset);

            if(asynchronous)
            {
                m_fileOps.BeginCopyFilesToCatalog(files, destination, preset);
            }
            else
            {
                m_fileOps.CopyFilesToCatalog(files, destination, preset);
            }
        }

        /// <summary>
        /// Works only with a non-empty selection. The dialog receives the BodCompiler component
        /// info, which may be null. Post-processing is switched on or off from the preset's
        /// queueBobFiles flag before extraction starts in the background.
        /// </summary>
        public void ExtractFiles()
        {
            List<HfsNode> selectedNodes = GetSelectedNodes();
            if(selectedNodes.Count == 0)
            {
                return;
            }
            FileOperations.ExtractFilesPreset preset = m_settings.LoadExtractFilesPreset();

            ExtractFilesDialog dialog = new ExtractFilesDialog();
            if(dialog.ShowDialog(this, preset, selectedNodes, FindComponent(@"BodCompiler")) != DialogResult.OK)
            {
                return;
            }

            m_settings.SaveExtractFilesPreset(preset);

            m_postProcess.enabled = preset.queueBobFiles;

            try
            {
                m_fileOps.BeginExtractFiles(preset.directory, m_fs, selectedNodes, preset);
            }
            catch(Exception ex)
            {
                MessageBox.Show(this, ex.Message, m_editor.plugin.pluginName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// Asks again until creation succeeds or the user cancels, showing the rejected name each
        /// time. Only a created directory is selected afterwards.
        /// </summary>
        public void CreateDirectory()
        {
            NameDialog dialog = new NameDialog();
            string initValue = null;
            bool success = false;
            HfsDirectory dir = null;
            do
            {
                if(dialog.ShowDialog(this, @"New directory", @"Directory name", initValue, null) != DialogResult.OK) return;
                initValue = dialog.value;

                try
                {
                    dir = m_fileOps.CreateDirectory(currentDir, initValue);
                    success = true;
                }
                catch(Exception ex)
                {
                    MessageBox.Show(this, ex.Message, @"Error creating directory.", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            while(!success);

            if(null != dir)
            {
                fileView.SelectNode(dir);
            }
        }

        /// <summary>
        /// The source is locked only around the rename and unlocked in finally, even when the
        /// rename throws. Each retry shows the last name tried. The view item is renamed only after
        /// success.
        /// </summary>
        public void RenameFile()
        {
            HfsNode node = selectedNode;
            if(null == node)
            {
                return;
            }
            string initValue = node.name;
           
            bool success = false;
            do
            {
                NameDialog dialog = new NameDialog();
                if(DialogResult.OK != dialog.ShowDialog(this, @"Rename", string.Format(@"Rename {0} '{1}' to:", (node is HfsDirectory) ? @"directory" : "file", initValue), initValue, null)) return;
                initValue = dialog.value;
                try
                {
                    m_fs.LockSource();
                    try
                    {
                        node.Rename(initValue);
                    }
                    finally
                    {
                        m_fs.UnlockSource();
                    }
                    success = true;
                }
                catch(Exception ex)
                {
                    MessageBox.Show(this, ex.Message, @"Error renaming file", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }
            while(!success);

            fileView.RenameItem(fileView.selectedItem, initValue);
            fileView.SelectNode(node);
        }

        /// <summary>
        /// Deletion runs in the background; items leave the list through FileOperationCompleted
        /// delete notifications, not here.
        /// </summary>
        public void Delete()
        {
            List<FileView.FileItem> items = GetSelectedItems();
            if(items.Count == 0)
            {
                return;
            }
            string msg = string.Format("Are you sure you want to delete {0}?", FileNameFormatter.GetNameForFiles(items.ConvertAll(fi => fi.node)));
            if(DialogResult.Yes != MessageBox.Show(this, msg, "Delete", MessageBoxButtons.YesNo, MessageBoxIcon.Question))
            {
                return;
            }

            try
            {
                m_fileOps.BeginDelete(m_fs, items);
            }
            catch(Exception ex)
            {
                MessageBox.Show(this, ex.Message, m_editor.plugin.pluginName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// Reads the whole file into memory and decodes it with the system default code page. The
        /// text goes to a new TextViewer plugin as name, text and read-only values, in the order
        /// given by the command string.
        /// </summary>
        public void ViewFile()
        {
            HfsFile file = selectedNode as HfsFile;
            if(null == file)
            {
                return;
            }

            try
            {
                PluginInstance viewer = m_editor.CreatePlugin(@"TextViewer");
                byte[] data;
                using(File fd = file.OpenRead())
                {
                    fd.ReadToEnd(out data);
                }

                string text = Encoding.Default.GetString(data);
                viewer.DoCommand("name;text;readonly", new object[] { file.physicalName, text, true });
            }
            catch(Exception ex)
            {
                MessageBox.Show(this, ex.Message, @"Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// Builds the same data object a copy would and reads it back as if it had been received,
        /// so internal copies follow the paste path. A raw transfer forces the compression policy
        /// to never.
        /// </summary>
        public void CopySelectedFilesTo(HfsDirectory destination)
        {
            EnhancedDataObject dataObject = CreateDataObject();
            bool useRawTransfer;
            var descriptors = GetFileDescriptorsFromDataObject(new MyDataObject(dataObject), out useRawTransfer);

            var preset = m_settings.LoadAddFilesPreset();
            if(useRawTransfer)
            {
                preset.compressionPolicy = FileOperations.CompressionPolicy.never;
            }
            m_fileOps.BeginCopyFilesToCatalog(descriptors, destination, preset);
        }
        #endregion commands
    }

    internal partial class CatMan
    {
        /// <summary>
        /// Keeps the node so that RetrieveFileContentCallback can open its content later.
        /// </summary>
        private class MyFileDescriptor : EnhancedDataObject.UserFileDescriptor
        {
            public HfsNode node;
        }

        /// <summary>
        /// The file name is the last segment of physicalName once '\' and "::" are turned into the
        /// platform separator, optionally placed under prefix. Decoded transfers report the
        /// unpacked size and may swap the extension the extract preset gives for compressed files.
        /// Raw transfers report the stored size and keep the name. Directories get size -1, the
        /// minimum time and the Directory attribute.
        /// </summary>
        private CatMan.MyFileDescriptor CreateDescriptor(string prefix, HfsNode node)
        {
            MyFileDescriptor d = new MyFileDescriptor();
            if (node is HfsFile)
            {
                HfsFile file = (HfsFile)node;
                string fileName = System.IO.Path.GetFileName(file.physicalName.Replace('\\', System.IO.Path.DirectorySeparatorChar).Replace("::", System.IO.Path.DirectorySeparatorChar.ToString()));	// Mono doesn't split "cat::inner" at ':'
                d.FileName = string.IsNullOrEmpty(prefix) ? fileName : System.IO.Path.Combine(prefix, fileName);
                FileInfoPoCO fi = file.GetFileInfo();
                d.ModificationTime = fi.GetModificationTimeUtc();
                if (!m_pendingDragDropInfo.useRawTransfer)
                {
                    d.Size = (long)fi.size;
                    string replacementExtension = null;
                    if (file.compression != CompressionType.None)
                    {
                        using (var stream = file.OpenRead())
                        {
                            replacementExtension = FileOperations.GetExtensionForDecompressedFile(m_pendingDragDropInfo.extractPreset, d.FileName, stream);
                        }
                    }
                    if (null != replacementExtension)
                    {
                        d.FileName = System.IO.Path.ChangeExtension(d.FileName, replacementExtension);
                    }
                }
                else
                {
                    d.Size = (long)fi.physicalSize;
                }
                d.Attributes = System.IO.FileAttributes.Normal;
            }
            else
            {
                d.ModificationTime = DateTime.MinValue;
                d.Size = -1;
                d.FileName = string.IsNullOrEmpty(prefix) ? node.name : System.IO.Path.Combine(prefix, node.name);
                d.Attributes = System.IO.FileAttributes.Directory;
            }

            d.RetrieveDataCallback = RetrieveFileContentCallback;
            d.node = node;

            return d;
        }

        /// <summary>
        /// Reads the receiver's preference; when it asks for raw, the request is cleared and
        /// TRANSFER_USED is set so the receiver knows. Descriptors are rebuilt from the stored
        /// nodes on every call.
        /// </summary>
        private IList<EnhancedDataObject.UserFileDescriptor> RetrieveFileDescriptors(EnhancedDataObject dataObject)
        {
            string preferredTransfer = (string)dataObject.GetData(DATAFORMAT_PREFFERED_TRANSFER);
            m_pendingDragDropInfo.useRawTransfer = 0 == string.Compare(preferredTransfer, "raw", true);
            if(m_pendingDragDropInfo.useRawTransfer)
            {
                dataObject.SetData(DATAFORMAT_PREFFERED_TRANSFER, "");
                dataObject.SetData(DATAFORMAT_TRANSFER_USED, "raw");
            }
            List<MyFileDescriptor> descriptors = CreateFileDescriptorsFromNodes(m_pendingDragDropInfo.selectedNodes);
            return descriptors.ConvertAll<EnhancedDataObject.UserFileDescriptor>(node => node);
        }

        /// <summary>
        /// Raw transfers open the stored bytes (FileType.Raw), and others use OpenRead. A directory
        /// gets an empty stream (capacity 1, length 0).
        /// </summary>
        private System.IO.Stream RetrieveFileContentCallback(EnhancedDataObject dataObject, EnhancedDataObject.UserFileDescriptor desc)
        {
            MyFileDescriptor d = (MyFileDescriptor)desc;
            HfsFile file = d.node as HfsFile;
            if(file != null)
            {
                if(m_pendingDragDropInfo.useRawTransfer)
                {
                    return file.Open(OpenMode.Read, CreateDisposition.OpenExisting, FileType.Raw);
                }
                else
                {
                    return file.OpenRead();
                }
            }
            return new System.IO.MemoryStream(1);
        }

        /// <summary>
        /// Snapshots the selection and an extract preset with decompress forced on, which
        /// CreateDescriptor uses to pick names for decoded files. This replaces any earlier pending
        /// info, including one an older clipboard object still reads.
        /// </summary>
        private EnhancedDataObject CreateDataObject()
        {
            m_pendingDragDropInfo = new PendingDragDropInfo();
            m_pendingDragDropInfo.selectedNodes = GetSelectedNodes();
            m_pendingDragDropInfo.extractPreset = m_settings.LoadExtractFilesPreset();
            m_pendingDragDropInfo.extractPreset.decompress = true;
            EnhancedDataObject obj = new EnhancedDataObject();
            obj.SetData(RetrieveFileDescriptors);
            obj.SetData(DATAFORMAT_PATH, currentDir.GetFullPath());
            return obj;
        }

        /// <summary>
        /// DoDragDrop blocks until the drop ends, and the source stays locked for that whole time
        /// so the content callbacks can read it; finally releases the lock even if the drag throws.
        /// </summary>
        private void BeginDragDrop()
        {
            EnhancedDataObject obj = CreateDataObject();
            
            m_fs.LockSource();
            try
            {
                fileView.DoDragDrop(obj, DragDropEffects.Copy | DragDropEffects.Link);
            }
            finally
            {
                m_fs.UnlockSource();
            }
            
            GC.Collect();
        }

        /// <summary>
        /// Flattens the selection into one list with relative paths.
        /// </summary>
        private List<MyFileDescriptor> CreateFileDescriptorsFromNodes(List<HfsNode> nodes)
        {
            List<MyFileDescriptor> list = new List<MyFileDescriptor>(nodes.Count);
            CreateFileDescriptorsFromNodes(null, nodes, list);
            return list;
        }

        /// <summary>
        /// Depth first, each directory comes before its contents. For example, selecting directory
        /// "a" that holds file "b" yields "a" and then "a" + separator + "b".
        /// </summary>
        private void CreateFileDescriptorsFromNodes(string prefix, IEnumerable<HfsNode> nodes, List<MyFileDescriptor> descriptors)
        {
            foreach(HfsNode node in nodes)
            {
                descriptors.Add(CreateDescriptor(prefix, node));
                if(HfsNodeType.Directory == node.type)
                {
                    string newPrefix = string.IsNullOrEmpty(prefix) ? node.name : System.IO.Path.Combine(prefix, node.name);
                    CreateFileDescriptorsFromNodes(newPrefix, (HfsDirectory)node, descriptors);
                }
            }
        }

        /// <summary>
        /// Refuses data without files and data whose source directory equals the destination; the
        /// comparison is case-sensitive. Dropping onto a subdirectory of the source is still
        /// accepted.
        /// </summary>
        private bool CanDataBeDropped(DragEventArgs e, HfsDirectory destination)
        {
            if(!DataObjectContainsFiles(e.Data))
            {
                return false;
            }

            string path = null;
            Object val = e.Data.GetData(DATAFORMAT_PATH);
            if((null != val) && (val is string))
            {
                path = (string)val;
            }

            if((null != path) && (0 == string.Compare(destination.GetFullPath(), path)))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// FileDrop alone counts as files; a group descriptor counts only when FileContents is
        /// present with it.
        /// </summary>
        private bool DataObjectContainsFiles(IDataObject dataObject)
        {
            if(null == dataObject)
            {
                return false;
            }

            string[] formats = new string[] { DataFormats.FileDrop, "FileGroupDescriptorW", "FileGroupDescriptor" };

            foreach(string format in formats)
            {
                if(dataObject.GetDataPresent(format))
                {
                    if(format == DataFormats.FileDrop)
                    {
                        return true;
                    }
                    else if(dataObject.GetDataPresent("FileContents"))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private List<UniversalFileDescriptor> FileDescriptorListFromNames(string[] fileNames)
        {
            var list = new List<UniversalFileDescriptor>(fileNames.Length);
            foreach(var name in fileNames)
            {
                list.Add(new UniversalFileDescriptor(name));
            }
            return list;
        }

        /// <summary>
        /// The raw preference is set before the descriptors are requested, so a CatMan source can
        /// answer with stored bytes. Returns false when there are no virtual files, and the caller
        /// then tries FileDrop.
        /// </summary>
        private bool DataObjectRetrieveFileContent(MyDataObject data, HfsDirectory destination, bool asynchronous)
        {
            data.dataObject.SetData(DATAFORMAT_PREFFERED_TRANSFER, "raw");
            bool rawMode;
            IEnumerable<UniversalFileDescriptor> descriptors = GetFileDescriptorsFromDataObject(data, out rawMode);
            if(descriptors == null)
            {
                return false;
            }

            AddFilesToCatalog(descriptors, destination, asynchronous, rawMode);

            return true;
        }

        /// <summary>
        /// isClipboard makes file contents be fetched again from the clipboard, not from the
        /// wrapped object.
        /// </summary>
        private class MyDataObject
        {
            public IDataObject dataObject;
            public bool isClipboard;

            public MyDataObject(IDataObject o)
            {
                dataObject = o;
            }

            public MyDataObject(IDataObject o, bool isClipboard)
            {
                dataObject = o;
                this.isClipboard = isClipboard;
            }
        }

        /// <summary>
        /// The Unicode descriptor format is tried before the ANSI one, and only together with
        /// FileContents. Directories get no content source. For drops, file contents come from the
        /// same wrapper; for pastes, they come from a clipboard wrapper made lazily by
        /// ReturnThreadMarshaledClipboard.
        /// </summary>
        private IEnumerable<UniversalFileDescriptor> GetFileDescriptorsFromDataObject(MyDataObject data, out bool rawMode)
        {
            rawMode = false;
            
            EnhancedDataObject unified = new EnhancedDataObject(data.dataObject);

            EnhancedDataObject.FileDescriptor[] descriptors = null;

            string[] fileDescriptionFormats = new string[] { "FileGroupDescriptorW", "FileGroupDescriptor" };
            foreach(string format in fileDescriptionFormats)
            {
                if(unified.GetDataPresent(format) && unified.GetDataPresent("FileContents"))
                {
                    descriptors = (EnhancedDataObject.FileDescriptor[])unified.GetData(format);
                    break;
                }
            }

            if(descriptors == null)
            {
                return null;
            }

            List<UniversalFileDescriptor> list = new List<UniversalFileDescriptor>(descriptors.Length);
            foreach(var d in descriptors)
            {
                if(0 != ((System.IO.FileAttributes.Directory & d.Attributes)))
                {
                    list.Add(new UniversalFileDescriptor(d, (EnhancedDataObject)null));
                }
                else
                {
                    if(!data.isClipboard)
                    {
                        list.Add(new UniversalFileDescriptor(d, unified));
                    }
                    else
                    {
                        list.Add(new UniversalFileDescriptor(d, ReturnThreadMarshaledClipboard));
                    }
                }
            }
            // Clears the cached clipboard wrapper so that the next content request wraps the
            // clipboard again.
            m_threadMarshalledClipborad = null;

            // RetrieveFileDescriptors sets this marker when it serves a raw request, so it is read
            // only after the descriptors have been fetched.
            string rawModeMarker = (string)data.dataObject.GetData(DATAFORMAT_TRANSFER_USED);
            rawMode = 0 == string.Compare(rawModeMarker, "raw", true);

            return list;
        }

        /// <summary>
        /// The first call wraps the current clipboard data; later calls reuse that wrapper until
        /// the field is cleared.
        /// </summary>
        private GALRALIX.Win32.EnhancedDataObject ReturnThreadMarshaledClipboard()
        {
            if(null == m_threadMarshalledClipborad)
            {
                m_threadMarshalledClipborad = new EnhancedDataObject(GetClipboardData());
            }
            return m_threadMarshalledClipborad;
        }

        private EnhancedDataObject m_threadMarshalledClipborad;

        /// <summary>
        /// Refuses read-only file systems and data without a string[] of paths. Accepted paths go
        /// through the add dialog.
        /// </summary>
        private bool DataObjectRetrieveFileDrop(IDataObject data, HfsDirectory destination, bool asynchronous)
        {
            object val = data.GetData(DataFormats.FileDrop);
            if(((m_fs.constraints & HfsConstraints.ReadOnly) != 0) || null == val || !(val is string[]))
            {
                return false;
            }

            string[] list = (string[])val;
            AddFilesToCatalog(FileDescriptorListFromNames(list), destination, asynchronous);
            return true;
        }

        /// <summary>
        /// On a read-only file system the pointer shows no-drop; otherwise the effect is left as
        /// the framework set it.
        /// </summary>
        private void OnDragEnter(object sender, DragEventArgs e)
        {
            if(0 != (m_fs.constraints & HfsConstraints.ReadOnly))
            {
                e.Effect = DragDropEffects.None;
            }
        }

        /// <summary>
        /// Finds the target directory under the pointer and accepts only a copy. It also writes the
        /// raw preference into the data so that a CatMan source can switch to stored bytes, and
        /// highlights the target's item when the list shows it.
        /// </summary>
        private void OnDragOver(object sender, DragEventArgs e)
        {
            if(0 != (m_fs.constraints & HfsConstraints.ReadOnly))
            {
                e.Effect = DragDropEffects.None;
                return;
            }

            HfsDirectory destination = GetDragDropTargetDir(e.X, e.Y);
            bool accept = CanDataBeDropped(e, destination);
            e.Effect = (accept ? DragDropEffects.Copy : DragDropEffects.None);
            if(accept)
            {
                e.Effect = DragDropEffects.Copy;
                e.Data.SetData(DATAFORMAT_PREFFERED_TRANSFER, "raw");
            }

            var item = fileView.Find(destination);
            if(item != null)
            {
                item.Focused = true;
                item.Selected = true;
            }
        }

        /// <summary>
        /// Escape cancels a drag that started here; other keys let it continue.
        /// </summary>
        private void OnQueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            if(e.EscapePressed)
            {
                e.Action = DragAction.Cancel;
            }
        }

        private void OnDragLeave(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Drag coordinates are in screen space, so they are converted to list coordinates first. A
        /// directory item is the target; a file item or empty space falls back to the current
        /// directory.
        /// </summary>
        private HfsDirectory GetDragDropTargetDir(int x, int y)
        {
            HfsDirectory dir = null;
            Point pos = fileView.PointToClient(new Point(x, y));
            ListViewItem item = fileView.GetItemAt(pos.X, pos.Y);
            if(item != null)
            {
                FileView.FileItem fileItem = (FileView.FileItem)item.Tag;
                dir = fileItem.node as HfsDirectory;
            }
            return dir ?? currentDir;
        }

        /// <summary>
        /// Virtual content is added synchronously first; plain file paths are added asynchronously
        /// only when no virtual files are present. Errors are shown, and the resulting effect tells
        /// the source whether a copy happened.
        /// </summary>
        private void OnDragDrop(object sender, DragEventArgs e)
        {
            HfsDirectory destination = GetDragDropTargetDir(e.X, e.Y);
            bool success = false;

            e.Data.GetFormats();

            try
            {
                success = DataObjectRetrieveFileContent(new MyDataObject(e.Data), destination, false);

                if(!success)
                {
                    success = DataObjectRetrieveFileDrop(e.Data, destination, true);
                }
            }
            catch(Exception ex)
            {
                MessageBox.Show(this, string.Format("An error occured when when performing Drag & Drop operation:\n\n{0}", ex.Message), Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            e.Effect = (success ? DragDropEffects.Copy : DragDropEffects.None);
        }

        /// <summary>
        /// State that the outgoing data object's callbacks share with the code that created it;
        /// only the most recent copy or drag is held.
        /// </summary>
        private class PendingDragDropInfo
        {
            public List<HfsNode> selectedNodes;
            public bool useRawTransfer;
            public FileOperations.ExtractFilesPreset extractPreset;
        }

        /// <summary>
        /// Replaced by each CreateDataObject and read by CreateDescriptor, RetrieveFileDescriptors
        /// and RetrieveFileContentCallback.
        /// </summary>
        private PendingDragDropInfo m_pendingDragDropInfo;
    }
}
