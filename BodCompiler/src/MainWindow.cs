/*
 * Hosts a file-conversion panel inside an editor plugin: files and folders dropped or appended go
 * into a list, and Convert turns each one between the bod and bob forms through ThreeDeeConverter
 * in the chosen mode. Convert copies the list and settings into a ThreadArgs queue, a coordinator
 * thread starts worker threads that dequeue files under a lock, and each result returns to the
 * list through BeginInvoke. One ManualResetEvent is shared by the UI and all workers to stop a
 * run. Each mode keeps its own extension and overwrite flag, which are swapped in and out of the
 * controls whenever the mode changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Text;
using System.Windows.Forms;

using System.IO;
using System.Threading;

using GALRALIX.UI;
using GALRALIX.Win32;

using GALRALIX.X2Core.Text;
using GALRALIX.X2Core;

using GALRALIX.Text;

namespace GALRALIX.X3E.BodCompiler
{
    partial class MainWindow : UserControl, IX3EditorPlugin
    {
        #region Private members

        // by convenience - works also for catalog (since X2Manager 1.5.5)
        private const string CATMAN_DATAFORMAT_PATH = "X3E2 CatManager path";

        /// <summary>
        /// Editor host received in OnInstanceCreated; the status setter writes its caption, so
        /// status must not be set before this is assigned.
        /// </summary>
        private IX3Editor m_editor;

        /// <summary>
        /// Starts as none so the first mode switch has no earlier settings to write back.
        /// </summary>
        private Settings.Mode m_mode = Settings.Mode.none;

        /// <summary>
        /// Backing field for status; its default is iddle, the first enum value.
        /// </summary>
        private Status m_status;
        /// <summary>
        /// Per-user settings with one extension/overwrite set for each mode plus the thread limits;
        /// null until OnInstanceCreated loads it, and the mode setter reads it.
        /// </summary>
        private Settings m_settings;

        /// <summary>
        /// Manual-reset stop signal shared by the UI thread and every worker: Abort, the overwrite
        /// dialog's Cancel and OnClosing set it, workers poll it before taking each file, and the
        /// coordinator resets it only after all workers have joined.
        /// </summary>
        private ManualResetEvent m_abortWorkEvent;

        #endregion

        #region Construction

        public MainWindow()
        {
            InitializeComponent();

            // The list renders ConvertedFile objects through these traits, which fill the File and
            // Status columns.
            fileView.traits = new ConvertedFileTraits();
            m_abortWorkEvent = new ManualResetEvent(false);

            // test...
            btnScan.Visible = false;
        }

        /// <summary>
        /// The order of steps matters: m_editor is assigned first because the status setter writes
        /// the editor caption, and settings are loaded before a mode button is checked because
        /// checking raises ModeChanged and the mode setter reads m_settings.
        /// </summary>
        void IX3EditorPlugin.OnInstanceCreated(IX3Editor editor, CreateReason reason)
        {
            m_editor = editor;
            editor.statusbar = statusStrip1;
            editor.tabName = editor.plugin.pluginName;
            editor.tabIcon = editor.plugin.pluginIcon;

            UpdateFileCount();
            // The caption set here still shows the mode none until a mode is chosen below.
            status = Status.iddle;

            m_settings = Settings.Load(editor.settings.currentUserRoot);
            RadioButton modeButton;
            if (m_settings.mode == Settings.Mode.compile)
                modeButton = rbCompile;
            else
                modeButton = rbDecompile;
            // If the chosen button is already checked, no CheckedChanged is raised, so ModeChanged
            // is called directly afterwards to load that mode's extension and overwrite flag into
            // the controls.
            modeButton.Checked = true;

            // update GUI
            ModeChanged(modeButton, EventArgs.Empty);
        }

        void IX3EditorPlugin.OnVisibilityChanged(bool visible)
        {
            // don't care
        }

        /// <summary>
        /// Sets the stop signal, then pumps messages until the coordinator thread reports idle;
        /// pumping is needed because that thread returns to idle through a synchronous Invoke onto
        /// this UI thread, which could not run while this loop blocked it. Workers still finish the
        /// file they are on.
        /// </summary>
        void IX3EditorPlugin.OnClosing()
        {
            // stop background-processes
            m_abortWorkEvent.Set();
            while (status == Status.running)
            {
                // wait for worker-thread to terminate
                Application.DoEvents();
            }

            // save all settings            
            SaveModeSettings();
            m_settings.mode = mode == Settings.Mode.compile ?
                Settings.Mode.compile :
                Settings.Mode.decompile;
            m_settings.Save(m_editor.settings.currentUserRoot);
        }

        /// <summary>
        /// Commands from other plugins arriving on another thread are re-run on the UI thread
        /// through Invoke, and their result is passed back. Command names are matched
        /// case-insensitively; append and mode return null, and any other name throws
        /// ArgumentException.
        /// </summary>
        object IX3EditorPlugin.OnCommand(string senderID, string command, object[] args)
        {
            if (this.InvokeRequired)
            {
                return this.Invoke(new Func<string, string, object[], object>(((IX3EditorPlugin)this).OnCommand),
                    senderID, command, args);
            }
            // else
            switch (command.ToLower())
            {
                case "append": CommandAppend(args); break;
                case "mode": CommandMode(args); break;
                default: throw new ArgumentException(string.Format("Invalid command: \"{0}\"", command));
            }
            return null;
        }

        #endregion

        #region General Purpose Methods

        /// <summary>
        /// Writes the extension box and overwrite checkbox into the settings set of the current
        /// m_mode; with m_mode none there is nothing to write. It must run before m_mode changes,
        /// otherwise the edits would land in the new mode's set.
        /// </summary>
        private void SaveModeSettings()
        {
            if (m_mode == Settings.Mode.none)
                return;

            var outset = m_mode == Settings.Mode.compile ? m_settings.compile : m_settings.decompile;
            outset.extension = extensionEdit.Text;
            outset.overwriteAll = chkOverwriteAll.Checked;
        }

        #endregion

        #region IX3EditorPlugin command handling

        private void CommandMode(object[] args)
        {
            if (args == null || args.Length != 1 || !(args[0] is string))
                throw new ArgumentException("Invalid parameters.");
            Settings.Mode mode;
            var arg = args[0].ToString();
            switch (arg)
            {
                case "compile": mode = Settings.Mode.compile; break;
                case "decompile": mode = Settings.Mode.decompile; break;
                default: throw new ArgumentException("Invalid argument: " + arg);
            }

            if (mode == Settings.Mode.compile)
                rbCompile.Checked = true;
            else
                rbDecompile.Checked = true;
        }

        /// <summary>
        /// Takes one string path; a folder path adds every file below it.
        /// </summary>
        private void CommandAppend(object[] args)
        {
            if (args == null || args.Length != 1 || !(args[0] is string))
                throw new ArgumentException("Invalid parameters.");
            string filename = args[0].ToString();
            AddFiles(new[] { filename });
        }

        #endregion

        #region File list management

        private void fileView_Resize(object sender, EventArgs e)
        {
            // Gives the File column the width the Status column leaves, less 25 pixels of margin:
            // at width 556 with Status at 97, File becomes 434.
            fileView.Columns[0].Width = fileView.Width - fileView.Columns[1].Width - 25;
        }

        /// <summary>
        /// Adds the paths first and refreshes the counter once, not per file.
        /// </summary>
        private void AddFiles(string[] files)
        {
            RecursiveAddFiles(files);
            UpdateFileCount();
        }

        /// <summary>
        /// Folders are expanded through Directory.GetFileSystemEntries, which returns files and
        /// subfolders alike, so the whole tree is walked and every non-folder entry is added
        /// whatever its extension. A path that does not exist makes File.GetAttributes throw,
        /// leaving the files before it already added.
        /// </summary>
        private void RecursiveAddFiles(string[] files)
        {
            foreach (var file in files)
            {
                if ((File.GetAttributes(file) & FileAttributes.Directory) > 0)
                    RecursiveAddFiles(Directory.GetFileSystemEntries(file));
                else
                    fileView.Items.Add(new ConvertedFile(new UniversalFileDescriptor(file)));
            }
        }

        private void btnClear_Click(object sender, EventArgs e)
        {
            Clear();
        }

        private void Clear()
        {
            fileView.Items.Clear();
            UpdateFileCount();
        }

        /// <summary>
        /// Switching first saves the controls into the old mode's set, then loads the new mode's
        /// extension and overwrite flag into them. Reassigning status to itself re-runs its setter
        /// only to rebuild the editor caption, which shows the mode name.
        /// </summary>
        private Settings.Mode mode
        {
            get { return m_mode; }
            set
            {
                // save previous
                SaveModeSettings();

                // assign new
                m_mode = value;

                // update the screen
                var set = m_mode == Settings.Mode.compile ? m_settings.compile : m_settings.decompile;
                extensionEdit.Text = set.extension;
                chkOverwriteAll.Checked = set.overwriteAll;

                // update the caption too
                status = status;
            }
        }

        /// <summary>
        /// Both radio buttons share this handler and each raises it when turning on or off; acting
        /// only for the button that became checked sets the mode once per switch.
        /// </summary>
        private void ModeChanged(object sender, EventArgs e)
        {
            if (((RadioButton)sender).Checked)
                mode = rbCompile.Checked ? Settings.Mode.compile : Settings.Mode.decompile;
        }

        #endregion

        #region Validation

        /// <summary>
        /// Rejects any character invalid in a file name and keeps focus in the box; otherwise
        /// strips one leading dot, so ".bob" becomes "bob" and the later Path.ChangeExtension call
        /// adds its own dot.
        /// </summary>
        private void extensionEdit_Validating(object sender, CancelEventArgs e)
        {
            // check if the string contains any invalid characters
            if (extensionEdit.Text.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                MessageBox.Show(this, "Extension contains invalid characters.", m_editor.plugin.pluginName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                e.Cancel = true;
                Field.SetFocus(extensionEdit);
            }
            else if (extensionEdit.Text.StartsWith(".")) // remove the dot
            {
                extensionEdit.Text = extensionEdit.Text.Substring(1);
            }
        }

        #endregion


        #region Convert List

        private void UpdateFileCount()
        {
            // Gives "1 file" for one item and "0 files" or "3 files" otherwise.
            toolStripStatusLabel1.Text = string.Format("{0} file{1}", fileView.Items.Count, fileView.Items.Count == 1 ? "" : "s");
        }

        private void btnConvert_Click(object sender, EventArgs e)
        {
            // The same button starts a run when idle and aborts it while running; the status
            // setter renames it to Abort.
            if (status == Status.iddle)
                Convert();
            else
                AbortConvert();
        }

        /// <summary>
        /// Runs on the UI thread via BeginInvoke from workers, so the file may have left the list
        /// before the call arrives; then nothing is done.
        /// </summary>
        private void UpdateFileStatus(ConvertedFile file)
        {
            int index = fileView.Items.IndexOf(file);
            if (index < 0)
                return; // removed from the list meanwhile
            fileView.Items.Update(file);
            fileView.Items[index].EnsureVisible();
        }

        private void fileView_KeyDown(object sender, KeyEventArgs e)
        {
            // Only a bare Delete key removes the selection; Shift+Delete and other combinations
            // are ignored.
            if (e.Modifiers == Keys.None && e.KeyCode == Keys.Delete)
            {
                fileView.Items.RemoveRange(fileView.SelectedItems);
                UpdateFileCount();
            }
        }
        
        #endregion

        #region Private methods

        private void btnScan_Click(object sender, EventArgs e)
        {
            Scan();
        }

        #endregion

        private void removeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            fileView.Items.RemoveRange(fileView.SelectedItems);
            UpdateFileCount();
        }

        private void removeAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Clear();
        }

        /// <summary>
        /// Removes items whose status is converted or error; waiting, processing and skipped items
        /// stay. Items are gathered first and removed afterwards, since the collection cannot
        /// change while it is being enumerated.
        /// </summary>
        private void removeAllFinishedToolStripMenuItem_Click(object sender, EventArgs e)
        {
            List<ListViewItem> items = new List<ListViewItem>();
            foreach (ListViewItem item in fileView.Items)
            {
                var file = (ConvertedFile)item.Tag;
                if (file.status == FileStatus.converted || file.status == FileStatus.error)
                    items.Add(item);
            }
            fileView.Items.RemoveRange(items);
            UpdateFileCount();
        }

        #region Status Management

        /// <summary>
        /// Setting it mirrors the run state in the controls: while running, Clear and both mode
        /// buttons are disabled, the list shows a wait cursor, the convert button reads Abort and
        /// the caption gains " - running", as in "name: compile - running". It touches controls, so
        /// it is set on the UI thread.
        /// </summary>
        private Status status
        {
            get { return m_status; }
            set
            {
                m_status = value;
                var iddle = value == Status.iddle;
                btnClear.Enabled = iddle;
                fileView.Cursor = iddle ? Cursors.Default : Cursors.WaitCursor;
                rbCompile.Enabled = rbDecompile.Enabled = iddle;
                btnConvert.Text = iddle ? "Convert" : "Abort";
                m_editor.caption = string.Format("{0}: {1}{2}", m_editor.plugin.pluginName, mode, iddle ? "" : " - running");
                toolStripStatusLabel2.Text = iddle ? "" : "Running";
            }
        }

        #endregion

        #region Drag&Drop

        /// <summary>
        /// A plain file drop is enough; the two descriptor formats count only with FileContents
        /// present, since they describe files whose bytes come from the data object rather than
        /// from disk.
        /// </summary>
        private bool DataObjectContainsFiles(IDataObject dataObject)
        {
            string[] formats = new string[] {
                DataFormats.FileDrop,
                "FileGroupDescriptorW",
                "FileGroupDescriptor",
            };
            foreach (string format in formats)
            {
                if (dataObject.GetDataPresent(format) &&
                    (format == DataFormats.FileDrop ||
                    dataObject.GetDataPresent("FileContents")))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Builds list items without touching the view; the caller adds them all in one call.
        /// </summary>
        private List<ConvertedFile> FileListFromNames(string[] fileNames)
        {
            List<ConvertedFile> list = new List<ConvertedFile>(fileNames.Length);
            foreach (string f in fileNames)
                if (Directory.Exists(f)) // dropped folders add their files, as RecursiveAddFiles does
                    list.AddRange(FileListFromNames(Directory.GetFileSystemEntries(f)));
                else
                    list.Add(new ConvertedFile(new UniversalFileDescriptor(f)));
            return list;
        }

        /// <summary>
        /// Returns null, not an empty list, when no FileDrop string array is present, which tells
        /// the drop handler to try virtual file contents next.
        /// </summary>
        private List<ConvertedFile> /* or null */ DataObjectRetrieveFileDrop(IDataObject data)
        {
            object o = data.GetData("FileDrop");
            if (o != null && o is string[])
            {
                string[] list = (string[])o;
                return FileListFromNames(list);
            }
            return null;
        }

        /// <summary>
        /// Reads virtual files described by a file group descriptor, preferring the Unicode format
        /// when both are present; returns null when neither format comes with FileContents.
        /// </summary>
        private List<ConvertedFile> /* or null */ DataObjectRetrieveFileContent(IDataObject data)
        {
            EnhancedDataObject eo = new EnhancedDataObject(data);

            EnhancedDataObject.FileDescriptor[] descriptors = null;
            string[] formats = new string[] {
                "FileGroupDescriptorW",
                "FileGroupDescriptor",
            };
            foreach (string format in formats)
            {
                if (eo.GetDataPresent(format) &&
                    eo.GetDataPresent("FileContents"))
                {
                    descriptors = (EnhancedDataObject.FileDescriptor[])eo.GetData(format);
                    break;
                }
            }
            if (descriptors == null)
                return null; // no file supported here

            List<ConvertedFile> list = new List<ConvertedFile>(descriptors.Length);

            // optional: get base path of the dragged files
            string basepath = null;
            // A drag source may also supply a base folder under the CATMAN_DATAFORMAT_PATH format;
            // when present, each file name is joined to it.
            object o = eo.GetData(CATMAN_DATAFORMAT_PATH);
            if (o != null && o is string)
                basepath = o.ToString();

            // build the file descriptions
            foreach (var desc in descriptors)
            {
                // Folder descriptors are skipped, so only file entries listed by the source are
                // taken.
                if ((desc.Attributes & FileAttributes.Directory) == 0) // if not directory
                {
                    var cf = new ConvertedFile(new UniversalFileDescriptor(desc, eo));
                    // For example, base "data\objects" and descriptor name "ship.bod" give
                    // fileName "data\objects\ship.bod".
                    if (string.IsNullOrEmpty(basepath) == false)
                    {
                        // CatalogueManager required full path for converting
                        cf.fileName = Path.Combine(basepath, cf.safeFileName);
                    }
                    list.Add(cf);
                }
            }
            return list;
        }

        /// <summary>
        /// Link is offered in preference to Copy when the source allows both.
        /// </summary>
        private void fileView_DragEnter(object sender, DragEventArgs e)
        {
            if (DataObjectContainsFiles(e.Data))
            {
                // allow converting of files (when available)
                e.Effect = ChooseDragDropEffect(e.AllowedEffect,
                    DragDropEffects.Link, DragDropEffects.Copy);
            }
            else
                e.Effect = DragDropEffects.None;
        }

        /// <summary>
        /// Returns the first supported effect wholly contained in the allowed set: with Copy|Move
        /// allowed and Link, Copy supported, the result is Copy; with no match, None.
        /// </summary>
        private DragDropEffects ChooseDragDropEffect(DragDropEffects allowedEffects,
            params DragDropEffects[] supportedEffects)
        {
            foreach (DragDropEffects d in supportedEffects)
                if ((allowedEffects & d) == d)
                    return d;
            return DragDropEffects.None;
        }


        // also used with drop by button
        private void fileView_DragDrop(object sender, DragEventArgs e)
        {
            // Real paths are tried first; virtual file contents only when there is no FileDrop
            // data.
            var list = DataObjectRetrieveFileDrop(e.Data);
            if (list == null)
                list = DataObjectRetrieveFileContent(e.Data);
            if (list != null)
            {
                AddFiles(list);
                e.Effect = DragDropEffects.Link;
            }
            else
                e.Effect = DragDropEffects.None;
        }

        private void AddFiles(List<ConvertedFile> list)
        {
            fileView.Items.AddRange(list.ToArray());
            UpdateFileCount();
        }

        #endregion

        #region Convert

        /// <summary>
        /// Workers cannot read controls, so the extension, mode and overwrite choice are copied
        /// into ThreadArgs here on the UI thread. Every listed file is queued again, converted ones
        /// included, and any file not already waiting is reset and redrawn. A run starts with ask
        /// or overwriteAll; skipAll can only arise later from the dialog.
        /// </summary>
        private void Convert()
        {
            var args = new ThreadArgs();
            args.extension = extensionEdit.Text;
            args.mode = mode;

            // prepare file queue
            args.files = new Queue<ConvertedFile>(fileView.Items.Count);
            args.overwriteBehaviour = chkOverwriteAll.Checked ? OverwriteBehaviour.overwriteAll : OverwriteBehaviour.ask;
            foreach (ListViewItem item in fileView.Items)
            {
                var file = (ConvertedFile)item.Tag;
                if (file.status != FileStatus.waiting)
                {
                    file.status = FileStatus.waiting;
                    UpdateFileStatus(file);
                }
                args.files.Enqueue(file);
            }

            // start the async task
            var thread = new Thread(ConvertThreadProc);
            // A background thread does not keep the process alive if the application exits during
            // a run.
            thread.IsBackground = true;
            thread.Start(args);
        }

        private void AbortConvert()
        {
            m_abortWorkEvent.Set();
        }

        /// <summary>
        /// Coordinator on its own thread: switches the UI to running through a synchronous Invoke,
        /// starts the workers, joins them all, resets the stop signal so the next run starts clear,
        /// and switches back to idle.
        /// </summary>
        private void ConvertThreadProc(object a)
        {
            var args = (ThreadArgs)a;

            // update GUI
            Invoke(new Func(() =>
            {
                status = Status.running;
            }));

            // read settings
            m_settings.LoadThreadInfo(m_editor.settings.currentUserRoot);            

            // prepare the worker threads
            var threadCount = Environment.ProcessorCount;
            // Thread count is the processor count, capped by maxThreadCount when limitThreads is
            // on, and never more than the number of files: 8 processors, a limit of 4 and 3 files
            // give 3 threads. With no files no worker starts and the run ends at once.
            if (m_settings.limitThreads)
                threadCount = Math.Min(m_settings.maxThreadCount, threadCount);
            // don't start more threads than there are files
            threadCount = Math.Min(args.files.Count, threadCount);
            var threads = new Thread[threadCount];
            for (int i = 0; i < threads.Length; i++)
            {
                threads[i] = new Thread(this.ConvertWorkerThreadProc);
                threads[i].Start(args);
            }

            // wait for the worker threads to finish
            for (int i = 0; i < threads.Length; i++)
                threads[i].Join();

            // cleanup
            m_abortWorkEvent.Reset();

            // update GUI
            Invoke(new Func(() =>
            {
                status = Status.iddle;
            }));
        }

        /// <summary>
        /// Each worker owns one ThreeDeeConverter, so its error list holds only its own file's
        /// messages, and disposes it when done. The stop signal is polled without waiting before
        /// each file, so an abort lets the file in progress finish. The queue is locked because all
        /// workers dequeue from the same Queue.
        /// </summary>
        private void ConvertWorkerThreadProc(object a)
        {
            var args = (ThreadArgs)a;
            ConvertedFile file;
            ThreeDeeConverter convert = new ThreeDeeConverter();
            try
            {
                while (m_abortWorkEvent.WaitOne(0, false) == false)
                {
                    lock (args.files)
                    {
                        if (args.files.Count == 0)
                            return;
                        file = args.files.Dequeue();
                    }

                    this.Convert(convert, file, args);
                }
            }
            finally
            {
                if (convert != null)
                    ((IDisposable)convert).Dispose();
            }
        }

        /// <summary>
        /// Runs on the UI thread; workers reach it through Invoke.
        /// </summary>
        private OverwriteFileDialog.Result AskForOverwrite(string fileName)
        {
            var dlg = new OverwriteFileDialog();
            return dlg.ShowDialog(this, fileName);
        }

        /// <summary>
        /// A file with a descriptor is written into the application's startup folder under the
        /// descriptor's name with the new extension, so "ship.bod" with extension "bob" becomes
        /// "ship.bob" there; other files are written beside their source. A refused overwrite marks
        /// the file skipped without converting. Both status changes reach the list through
        /// BeginInvoke, so the worker does not wait for the UI.
        /// </summary>
        private void Convert(ThreeDeeConverter bc, ConvertedFile file, ThreadArgs args)
        {
            // set status
            file.status = FileStatus.processing;
            BeginInvoke(new Action<ConvertedFile>(UpdateFileStatus), file);

            // sort out filename
            string outFileName;
            if (file.descriptor != null)
            {
                // descriptors need some path to write
                outFileName = Path.Combine(
                    Application.StartupPath,
                    Path.ChangeExtension(file.descriptor.FileName, args.extension));
            }
            else
                outFileName = Path.ChangeExtension(file.fileName, args.extension);

            // do the work
            if (ShouldIOverwriteTheFile(outFileName, args) == false)
                file.status = FileStatus.skipped;
            else
                Convert(bc, file, outFileName);

            // set status
            BeginInvoke(new Action<ConvertedFile>(UpdateFileStatus), file);
        }

        /// <summary>
        /// Clearing errors first keeps one file's messages out of the next file's result. Any
        /// collected message, warnings included, marks the file as error; only a null or empty text
        /// counts as converted.
        /// </summary>
        private void Convert(ThreeDeeConverter bc, ConvertedFile file, string outFileName)
        {
            bc.errors.Clear();
            if (this.mode == Settings.Mode.compile)
                Compile(bc, file, outFileName);
            else
                Decompile(bc, file, outFileName);
            file.message = GetCompilerErrors(bc);
            file.status = string.IsNullOrEmpty(file.message) ? FileStatus.converted : FileStatus.error;
        }

        /// <summary>At the moment there seem to be problems with UniversalDescriptor.OpenStream when using generic streams.</summary>
        private Stream OpenStream(ConvertedFile file)
        {
            if (file.descriptor == null)
                return File.OpenRead(file.fileName);
            return file.OpenStream();
        }

        /// <summary>
        /// Any exception from opening, creating the folder, writing or converting is recorded as a
        /// converter error carrying the exception message, so it ends as the file's error status
        /// instead of stopping the worker.
        /// </summary>
        private void Decompile(ThreeDeeConverter bc, ConvertedFile file, string outFileName)
        {
            Stream inStream = null;
            try
            {
                inStream = OpenStream(file);                
                Directory.CreateDirectory(Path.GetDirectoryName(outFileName));
                using (FileStream outFile = File.OpenWrite(outFileName))
                {
                    bc.Decompile(inStream, file.safeFileName, outFile);
                    // File.OpenWrite does not truncate an existing file, so the length is cut to
                    // what was written; otherwise bytes from a longer earlier output would remain
                    // at the end.
                    outFile.SetLength(outFile.Position);
                }
                file.ClearStream();
            }
            catch (Exception e)
            {
                bc.errors.Add(new ThreeDeeConverter.Error(
                    ThreeDeeConverter.Error.Severity.error,
                    ThreeDeeConverter.Error.Code.simplex,
                    e.Message));
            }
            finally
            {
                if (inStream != null)
                    inStream.Dispose();
            }
        }

        private void Compile(ThreeDeeConverter bc, ConvertedFile file, string outFileName)
        {
            Stream inStream = null;
            try
            {
                inStream = OpenStream(file);
                // GetBodType reads ahead and the stream is then rewound to 0, so a stream that
                // cannot seek is first copied into memory.
                if (!inStream.CanSeek) // dropped virtual files
                {
                    var copy = new MemoryStream();
                    inStream.CopyTo(copy);
                    inStream.Dispose();
                    inStream = copy;
                    copy.Position = 0;
                }
                var fileType = GetBodType(inStream);
                inStream.Position = 0;
                Directory.CreateDirectory(Path.GetDirectoryName(outFileName));
                using (FileStream outFile = File.OpenWrite(outFileName))
                {
                    bc.Compile(inStream, outFile, fileType);
                    outFile.SetLength(outFile.Position);
                }
                file.ClearStream();
            }
            catch (Exception e)
            {
                bc.errors.Add(new ThreeDeeConverter.Error(
                    ThreeDeeConverter.Error.Severity.error,
                    ThreeDeeConverter.Error.Code.simplex, 
                    e.Message));
            }
            finally
            {
                if (inStream != null)
                    inStream.Dispose();
            }
        }

        /// <summary>
        /// overwriteAll or a missing output file means write, skipAll means skip, and otherwise the
        /// user is asked. The lock lets only one worker show the dialog at a time, and the
        /// behaviour is checked again inside it because an earlier answer may have turned it into
        /// overwriteAll or skipAll while this worker waited.
        /// </summary>
        private bool ShouldIOverwriteTheFile(string fileName, ThreadArgs args)
        {
            if (args.overwriteBehaviour == OverwriteBehaviour.overwriteAll)
                return true;
            else if (File.Exists(fileName) == false)
                return true;
            else if (args.overwriteBehaviour == OverwriteBehaviour.skipAll)
                return false;
            else
            {
                // ask the user what to do
                bool result;
                lock (this)
                {
                    if (args.overwriteBehaviour == OverwriteBehaviour.ask)
                    {
                        var answer = (OverwriteFileDialog.Result)Invoke(new Func<string, OverwriteFileDialog.Result>(AskForOverwrite), fileName);
                        switch (answer)
                        {
                            case OverwriteFileDialog.Result.yesAll: args.overwriteBehaviour = OverwriteBehaviour.overwriteAll; break;
                            case OverwriteFileDialog.Result.skipAll: args.overwriteBehaviour = OverwriteBehaviour.skipAll; break;
                            // Cancel stops the run: the stop signal halts further dequeues, and
                            // skipAll makes workers already waiting on the lock skip their files
                            // without asking.
                            case OverwriteFileDialog.Result.cancel:
                                m_abortWorkEvent.Set();
                                args.overwriteBehaviour = OverwriteBehaviour.skipAll;
                                break;
                        }
                        // Only yes and yesAll write; a plain no skips this file and leaves the
                        // behaviour at ask, so the next existing file asks again.
                        result = answer == OverwriteFileDialog.Result.yes || answer == OverwriteFileDialog.Result.yesAll;
                    }
                    else
                        result = args.overwriteBehaviour == OverwriteBehaviour.overwriteAll;
                }
                return result;
            }
        }

        private string GetCompilerErrors(ThreeDeeConverter bc)
        {
            if (bc.errors.Count == 0)
                return null;
            StringBuilder sb = new StringBuilder();
            foreach (var err in bc.errors)
            {
                if (err.succeeded)
                    continue;
                string comment = null;
                if (err.failed)
                    comment = "Error";
                else if (err.isWarning)
                    comment = "Warning";
                string pos = null;
                if (err.line > 0)
                    pos = "line " + err.line.ToString();
                if (err.column > 0)
                {
                    if (pos != null)
                        pos += ", ";
                    pos += "column " + err.column.ToString();
                }
                sb.AppendFormat("{0} - {1}: {2}\r\n", comment, pos, err.text);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Looks at the first two tokens: a name followed by a number means X2, and a name followed
        /// by a separator means X3 only when the name is VER, otherwise X2. Anything else throws,
        /// which Compile records as the file's error. The caller rewinds the stream afterwards.
        /// </summary>
        private ThreeDeeConverter.BodFileType GetBodType(Stream file)
        {
            using (var tok = new Tokenizer(Tokenizer.ParseFlags.Default | Tokenizer.ParseFlags.typedTokens))
            {
                tok.Open(file);
                if (tok.tok.type != BodTokenType.Name)
                    throw new ApplicationException("Error determining BOD file type.");
                var text = tok.tok.text;
                tok.Advance();
                if (tok.tok.type == BodTokenType.Number)
                    return ThreeDeeConverter.BodFileType.X2;
                else if (tok.tok.type == BodTokenType.Separator)
                    return text == "VER" ? ThreeDeeConverter.BodFileType.X3 : ThreeDeeConverter.BodFileType.X2;
                else
                    throw new ApplicationException("Error determining BOD file type.");
            }
        }

        /// <summary>
        /// Runs synchronously on the UI thread over every listed file and shows semicolon-separated
        /// text in a new TextViewer plugin. Each row holds the file name without extension and the
        /// values a, b, c and diameter with six decimals in the invariant culture, so the decimal
        /// mark is always a dot; a failed scan puts the exception message there instead.
        /// </summary>
        private void Scan()
        {
            var list = new List<ConvertedFile>();
            foreach (ListViewItem item in fileView.Items)
                list.Add((ConvertedFile)item.Tag);

            var bc = new ThreeDeeConverter();
            var sb = new StringBuilder();
            sb.Append("file; x; z; y; diameter\n");
            foreach (var file in list)
            {
                string result;
                using (var inStream = OpenStream(file))
                {
                    try
                    {
                        var scanResult = bc.Scan(inStream);
                        result = string.Format(System.Globalization.CultureInfo.InvariantCulture,
                            "{0:0.000000}; {1:0.000000}; {2:0.000000}; {3:0.000000}",
                                scanResult.a, scanResult.b, scanResult.c, scanResult.diameter);
                    }
                    catch (Exception ex) { result = ex.Message; }
                }
                sb.AppendFormat("{0}; {1}\n", Path.GetFileNameWithoutExtension(file.safeFileName), result);
            }
            var text = m_editor.CreatePlugin("TextViewer");
            text.DoCommand("name;text", new object[] { "Scan results", sb.ToString() });
        }

        #endregion

        #region Private classes

        /// <summary>
        /// Handed from the UI thread to the coordinator and shared by all workers; files is touched
        /// only under its own lock, and once the run starts overwriteBehaviour changes only inside
        /// ShouldIOverwriteTheFile's lock.
        /// </summary>
        private class ThreadArgs
        {
            public Settings.Mode mode; // can't access radiobuttons from worker-thread

            public string extension;
            public Queue<ConvertedFile> files;
            public OverwriteBehaviour overwriteBehaviour;
        }

        /// <summary>
        /// List item for one file, adding the conversion status and message shown in the Status
        /// column.
        /// </summary>
        private class ConvertedFile : UniversalFileDescriptor
        {
            public string fileName
            {
                get { return base.fileName; }
                set { base.fileName = value; }
            }

            public string safeFileName
            {
                // Falls back to the descriptor's name when no path is set, as for dropped virtual
                // files without a base folder.
                get { return string.IsNullOrEmpty(fileName) ? descriptor.FileName : fileName; }
            }

            public ConvertedFile(UniversalFileDescriptor ufd) : base(ufd)
            {
                status = FileStatus.waiting;
            }

            public void ClearStream() { m_stream = null; }

            public FileStatus status;
            public string message;
        }

        /// <summary>
        /// Status text is blank while waiting, "OK" when converted, otherwise the message if any,
        /// or else the status name such as "processing" or "skipped". The tooltip shows that text
        /// only for errors.
        /// </summary>
        private class ConvertedFileTraits : ObjectListViewTraits<ConvertedFile>
        {
            public override void UpdateListItem(ListViewItem item, ConvertedFile o)
            {
                item.SubItems.Clear();

                // set text
                item.Text = o.safeFileName;

                string text = null;
                if (o.status == FileStatus.waiting)
                    text = null;
                else if (o.status == FileStatus.converted)
                    text = "OK";
                else if (string.IsNullOrEmpty(o.message) == false)
                    text = o.message;
                else
                    text = o.status.ToString();

                // update the columns with the details of the object
                item.SubItems.Add(text);

                if (o.status == FileStatus.error)
                    item.ToolTipText = text;
                else
                    item.ToolTipText = (string)null;
            }
        }


        /// <summary>
        /// ask shows the dialog for each existing output file; overwriteAll and skipAll decide
        /// without asking.
        /// </summary>
        enum OverwriteBehaviour { ask, overwriteAll, skipAll }

        /// <summary>
        /// Lifecycle of a file within a run: waiting when queued, processing while a worker holds
        /// it, then converted, error or skipped.
        /// </summary>
        enum FileStatus { waiting, processing, converted, error, skipped }
        enum Status { iddle, running }

        #endregion

    }
}
