/*
 * Shows settings pages as an editor plugin: a tree lists pages by '/'-separated path, and the
 * right panel shows the selected page's control beneath a gradient title. The constructor fills
 * the tree from Program.settingsPages. Each page can add, rename or remove nodes under its own
 * path through the SettingsManager passed to OnCreated. A node's Tag holds a PageProxy for a real
 * page, a DummyPageProxy for a named node without one, or null for a plain grouping segment. The
 * current page's OnClosing is consulted before the selection moves and on close. On close, the
 * layout and last page are saved, and game data reloads if the profile's language, path or version
 * changed.
 */
namespace GALRALIX.X3E.Forms {
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;

    internal partial class ConfigurationWindow : UserControl, IX3EditorPlugin {
        public static string PLUGIN_ID = "Settings";

        /// <summary>
        /// Fallback control for the page area: it shows the no-settings text or an error message,
        /// and every DummyPageProxy displays it.
        /// </summary>
        private Label m_label;

        /// <summary>
        /// Set only in OnInstanceCreated; CanLeavePage and OnClosing read it, so both rely on that
        /// call having come first.
        /// </summary>
        private IX3Editor m_editor;
        /// <summary>
        /// Clone of the loaded profile taken at construction; OnClosing compares against it to
        /// decide whether to reload game data.
        /// </summary>
        private GameProfile m_oldProfile;

        public ConfigurationWindow( ) {
            InitializeComponent( );

            m_label = new Label( );
            splitter.Panel2.Controls.Add( m_label );

            m_label.AutoSize = false;
            m_label.Dock = DockStyle.Fill;
            m_label.TextAlign = ContentAlignment.MiddleCenter;

            SetCaptionColor( );

            // Each entry carries either a Type to instantiate or a display name for a node; a
            // failure on one entry shows a dialog, and the loop continues with the rest.
            foreach( RegisteredSettingsPage page in Program.settingsPages ) {
                try {
                    if( page.nameOrType is Type )
                        AddPage( page.path, (Type)page.nameOrType, page.plugin );
                    else
                        AddPage( page.path, (string)page.nameOrType );
                }
                catch( Exception ex ) {
                    ExceptionDialog.Show( this, ex );
                }
            }

            foreach( TreeNode node in tree.Nodes ) {
                node.Expand( );
            }

            // Setting the selection raises BeforeSelect, which passes because nothing was selected
            // yet, and then AfterSelect, which shows the first page.
            if( tree.Nodes.Count > 0 ) tree.SelectedNode = tree.Nodes[0];

            m_oldProfile = Program.settings.gameProfiles.loadedProfile.Clone( );
        }

        /// <summary>
        /// Divides each background channel by 1.2 for the gradient's start colour; e.g. 240 becomes
        /// 200 and 100 becomes 83. The gradient ends on the plain background.
        /// </summary>
        private void SetCaptionColor( ) {
            float factor = 1.2F;
            Color c = splitter.Panel2.BackColor;
            c = GALRALIX.Drawing.SafeColor.FromArgb( (int)(c.R / factor), (int)(c.G / factor), (int)(c.B / factor) );

            lblPageTitle.StartColor = c;
            lblPageTitle.EndColor = splitter.Panel2.BackColor;
        }

        /// <summary>
        /// Given to a page in OnCreated; it scopes the page's AddPage and RemovePage calls to paths
        /// under its own path and forwards renames of its node to the window.
        /// </summary>
        private class SettingsManager : IX3SettingsManager {
            private ConfigurationWindow m_window;
            private RegisteredPlugin m_plugin;

            private string m_pageName;
            private bool m_pageNameInBold;

            public IX3SettingsPage page { get; private set; }
            public string path { get; private set; }

            public string pageName {
                get { return m_pageName; }
                // Goes through the two-argument SetNodeName, which also resets the font to
                // regular; the field is stored only after that call succeeds.
                set {
                    m_window.SetNodeName( path, value );
                    m_pageName = value;
                }
            }

            public bool pageNameInBold {
                get { return m_pageNameInBold; }
                // Reapplies the stored pageName with the new weight; while pageName has never been
                // set it is null, and SetNodeName throws ArgumentException.
                set {
                    m_window.SetNodeName( path, pageName, value );
                    m_pageNameInBold = value;
                }
            }

            public SettingsManager( ConfigurationWindow parent, IX3SettingsPage page, string pagePath, RegisteredPlugin plg ) {
                m_window = parent;
                this.page = page;
                this.path = pagePath;

                m_plugin = plg;
            }

            void IX3SettingsManager.AddPage( string path, IX3SettingsPage page ) {
                if( string.IsNullOrEmpty( path ) ) throw new ArgumentException( "Invalid path", "path" );

                // Child paths hang below this page's path: a page at 'Editor' adding 'Colors'
                // creates 'Editor/Colors'.
                m_window.AddPage( this.path + "/" + path, page, m_plugin );
            }

            void IX3SettingsManager.AddPage( string path, string pageName ) {
                if( string.IsNullOrEmpty( path ) ) throw new ArgumentException( "Invalid path", "path" );

                m_window.AddPage( this.path + "/" + path, pageName );
            }

            bool IX3SettingsManager.RemovePage( string path ) {
                return m_window.RemovePage( this.path + "/" + path );
            }

            IX3ComponentInfo IX3SettingsManager.plugin {
                get { return m_plugin; }
            }

            Settings IX3SettingsManager.settings {
                get {
                    if( m_plugin == null ) return null;
                    else return m_plugin.settings;
                }
            }
        }

        /// <summary>
        /// Kept in a tree node's Tag; pairs the page with its SettingsManager and casts the page to
        /// Control, so a page that is not a Control fails at its first display use in AddPage.
        /// </summary>
        private class PageProxy : IDisposable {
            public SettingsManager manager;

            public IX3SettingsPage page {
                get { return manager.page; }
            }

            public string path {
                get { return manager.path; }
            }

            public PageProxy( ConfigurationWindow parent, IX3SettingsPage page, string path, RegisteredPlugin plg ) {
                manager = new SettingsManager( parent, page, path, plg );
            }

            public virtual Control control {
                get { return (Control)page; }
            }

            #region IDisposable Members

            public void Dispose( ) {
                if( page != null ) page.Dispose( );
            }

            #endregion
        }

        /// <summary>
        /// Stands for a node without a page: its SettingsManager is built from nulls, so page and
        /// path are null, and it shows the given control instead.
        /// </summary>
        private class DummyPageProxy : PageProxy {
            private Control ctl;

            public DummyPageProxy( Control ctl ) : base( null, null, null, null ) {
                this.ctl = ctl;
            }

            public override Control control {
                get { return ctl; }
            }
        }


        /// <summary>
        /// Null only when no node is selected; a node whose Tag is null yields a new DummyPageProxy
        /// over m_label on every read.
        /// </summary>
        private ConfigurationWindow.PageProxy currentPage {
            get {
                if( tree.SelectedNode == null ) return null;
                return (PageProxy)tree.SelectedNode.Tag ?? new DummyPageProxy( m_label );
            }
        }

        /// <summary>
        /// Hides every panel child except the title and lets the page prepare in OnDisplayed. It
        /// then sets the title, resizes the control and shows it; for a pageless node that control
        /// is m_label.
        /// </summary>
        private void tree_AfterSelect( object sender, TreeViewEventArgs e ) {
            PageProxy proxy = currentPage;
            if( proxy.page == null ) {
                m_label.Text = "There is no settings for this item.";
            }

            //	hide all
            foreach( Control c in splitter.Panel2.Controls ) {
                if( c != lblPageTitle ) c.Visible = false;
            }

            try {
                if( proxy.page != null ) proxy.page.OnDisplayed( );
            }
            catch( Exception ex ) {
                ShowError( string.Format( "An error occured when displaying this page:\n\n{0}", ex.Message ) );
                return;
            }

            lblPageTitle.Text = " " + e.Node.Text;
            ResizePage( );
            proxy.control.Visible = true;
        }

        private void ShowError( string msg ) {
            //	hide all
            foreach( Control c in splitter.Panel2.Controls ) {
                if( c != lblPageTitle ) c.Visible = false;
            }

            m_label.Text = msg;
            m_label.Visible = true;
        }

        private enum LeaveReason {
            viewChange,
            close
        }

        private enum LeaveResult {
            leave,
            hold
        }

        private void tree_BeforeSelect( object sender, TreeViewCancelEventArgs e ) {
            e.Cancel = this.CanLeavePage( LeaveReason.viewChange ) != LeaveResult.leave;
        }

        /// <summary>
        /// Runs the current page's OnClosing. An AbortSettingsCloseException's message is shown as
        /// is; any other exception is wrapped. With a message the user is warned and the page
        /// holds, except during system shutdown, when leaving goes ahead silently.
        /// </summary>
        private LeaveResult CanLeavePage( LeaveReason reason ) {
            LeaveResult result = LeaveResult.leave;

            if( currentPage == null || currentPage.page == null ) return result;

            string msg = null;

            try {
                currentPage.page.OnClosing( );
            }
            catch( AbortSettingsCloseException ex ) {
                msg = ex.Message;
            }
            catch( Exception ex ) {
                msg = string.Format( "An error occured when leaving this page:\n\n{0}", ex.Message );
            }

            if( msg != null ) {
                if( !m_editor.systemShuttingDown ) {
                    if( reason == LeaveReason.close ) {
                        msg = "There is an error on the current page. The settings won't be saved:\n\n" + msg;
                    }

                    MessageBox.Show( this, msg, m_editor.plugin.pluginName, MessageBoxButtons.OK, MessageBoxIcon.Warning );

                    result = LeaveResult.hold;
                }
                else
                    result = LeaveResult.leave;
            }

            return result;
        }

        private struct CreateNodeResult {
            public bool isNewNode;
            public TreeNode node;

            public CreateNodeResult( TreeNode node, bool isNew ) {
                this.node = node;
                this.isNewNode = isNew;
            }
        }

        /// <summary>
        /// createNew adds each missing path segment; returnExisting makes CreateNode return null at
        /// the first missing one.
        /// </summary>
        private enum CreateNodeMode {
            createNew, returnExisting
        }

        /// <summary>
        /// Creates the nodes for the path, attaches a proxy and calls OnCreated, and only then adds
        /// the control, hidden, to the right panel.
        /// </summary>
        private void AddPage( string path, IX3SettingsPage page, RegisteredPlugin plg ) {
            TreeNode node = CreateNode( path );
            // Any Tag counts as taken, including the DummyPageProxy left by the string overload,
            // so a node already given a display name cannot receive a page afterwards.
            if( node.Tag != null ) throw new ApplicationException( string.Format( "Another page is already registerd at path '{0}'.", path ) );

            PageProxy proxy = new PageProxy( this, page, path, plg );
            node.Tag = proxy;

            if( page != null ) {
                try {
                    page.OnCreated( proxy.manager );
                }
                catch( Exception ex ) {
                    //	clean up
                    tree.Nodes.Remove( node );
                    throw new ApplicationException(
                        string.Format( "Method {0} of settings plugin {1} threw exception:\n\n{2}",
                        "OnCreated", page.GetType().FullName, ex.Message ), ex );
                }

                proxy.control.Visible = false;
                splitter.Panel2.Controls.Add( proxy.control );
            }
        }

        /// <summary>
        /// A null type only creates the nodes, giving a grouping node with no page. Otherwise the
        /// type's public parameterless constructor is used; failures, including a type that is not
        /// an IX3SettingsPage, are rethrown as ApplicationException.
        /// </summary>
        private void AddPage( string path, Type type, RegisteredPlugin plg ) {
            if( type != null ) {
                IX3SettingsPage page;

                try {
                    page = (IX3SettingsPage)Activator.CreateInstance( type );
                }
                catch( Exception ex ) {
                    throw new ApplicationException( string.Format( "Error creating instance of {0}:\n\n{1}", type.FullName, ex.Message ), ex );
                }

                AddPage( path, page, plg );
            }
            else
                CreateNode( path );
        }

        /// <summary>
        /// Sets only the node's display text; its Name, the key CreateNode searches, stays the path
        /// segment, so later lookups still use the path.
        /// </summary>
        private void AddPage( string path, string pageName ) {
            TreeNode node = CreateNode( path );

            PageProxy proxy = (PageProxy)node.Tag;

            if( proxy != null && proxy.page != null )
                throw new ApplicationException( string.Format( "Another page is already registerd at path '{0}'.", path ) );

            node.Text = pageName;

            //	mark node as named
            if( proxy == null ) node.Tag = new DummyPageProxy( m_label );
        }

        /// <summary>
        /// Returns false only when the lookup throws; a path with no node still returns true. Only
        /// the removed node's own proxy is disposed, not those of its child nodes.
        /// </summary>
        private bool RemovePage( string path ) {
            TreeNode node = null;
            try {
                node = CreateNode( path, CreateNodeMode.returnExisting );
            }
            catch {
                return false;
            }

            if( node != null ) {
                tree.Nodes.Remove( node );
                if( node.Tag != null ) ( (PageProxy)node.Tag ).Dispose( );
            }

            return true;
        }

        private void SetNodeName( string path, string name ) {
            SetNodeName( path, name, false );
        }

        /// <summary>
        /// Builds a new font in the requested style from the node's font, or from the tree's font
        /// when unset, and clones it instead if that constructor throws. The old node font is then
        /// disposed; only the text changes, so the path still finds the node.
        /// </summary>
        private void SetNodeName( string path, string name, bool bold ) {
            if( string.IsNullOrEmpty( name ) ) throw new ArgumentException( "Invalid name.", "name" );

            TreeNode node = CreateNode( path, CreateNodeMode.returnExisting );
            if( node == null ) throw new ArgumentException( "Invalid path.", "path" );

            Font f = node.NodeFont;
            try {
                node.NodeFont = new Font( f == null ? node.TreeView.Font : f, bold ? FontStyle.Bold : FontStyle.Regular );
            }
            catch {
                node.NodeFont = f == null
                    ? (Font)node.TreeView.Font.Clone( )
                    : (Font)f.Clone( );
            }
            if( f != null && f != node.TreeView.Font ) f.Dispose( );	// Mono gives the tree's own font for an unset NodeFont

            node.Text = name;
        }

        private TreeNode CreateNode( string path ) {
            return CreateNode( path, CreateNodeMode.createNew );
        }

        /// <summary>
        /// Walks the path one '/' segment at a time, taking the first node whose Name matches on
        /// each level; e.g. 'Editor/Colors' finds or adds 'Editor' at the root, then 'Colors'
        /// beneath it, and returns 'Colors'.
        /// </summary>
        private TreeNode CreateNode( string path, CreateNodeMode mode ) {
            if( path == null ) throw new ArgumentNullException( "path" );
            if( path.Length == 0 ) throw new ArgumentException( "Path must not be empty.", "path" );

            string[] parts = path.Split( '/' );

            TreeNodeCollection list = tree.Nodes;
            TreeNode node = null;

            foreach( string part in parts ) {
                TreeNode[] nodes = list.Find( part, false );
                node = nodes != null && nodes.Length > 0 ? nodes[0] : null;

                if( node == null ) {
                    if( mode == CreateNodeMode.returnExisting ) return null;
                    node = list.Add( part, part );
                }

                list = node.Nodes;
            }

            return node;
        }

        private void splitter_Panel2_Resize( object sender, EventArgs e ) {
            if( currentPage != null ) this.ResizePage( );
        }

        private void ResizePage( ) {
            // Places the page under the title and gives it the rest of the panel; e.g. a title at
            // Top 3 with Height 23 puts the page at y 26 with height Panel2.Height minus 26.
            currentPage.control.Location = new Point( 0, lblPageTitle.Top + lblPageTitle.Height );
            currentPage.control.Size = new Size( splitter.Panel2.Width, splitter.Panel2.Height - lblPageTitle.Top - lblPageTitle.Height );
        }

        void IX3EditorPlugin.OnInstanceCreated( IX3Editor editor, CreateReason reason ) {
            m_editor = editor;

            editor.caption = editor.plugin.pluginName;
            editor.tabName = editor.plugin.pluginName;
            editor.tabIcon = Properties.Resources.preferences;
            // A stored negative distance is clamped to 0; the current distance is passed as the
            // fallback value.
            splitter.SplitterDistance = Math.Max( 0, editor.settings.currentUserRoot.GetIntValue( "SplitterDistance", splitter.SplitterDistance ) );

            // Restoring the last page goes through the normal selection events, so the first
            // page's OnClosing may run and refuse the change.
            SelectPageByPath( m_editor.settings.currentUserRoot.GetStringValue( "LastVisitedPage" ) );
        }

        void IX3EditorPlugin.OnVisibilityChanged( bool visible ) {
            if( visible && currentPage != null ) ResizePage( );	// Mono keeps a size set while the tab was hidden at 1x1
        }

        object IX3EditorPlugin.OnCommand( string senderID, string command, object[] args ) {
            // The command string is taken as a page path; the result is true only when the node
            // exists and has a Tag, so a bare grouping node may be selected yet reports false.
            PageProxy proxy = SelectPageByPath( command );
            return proxy != null;
        }

        private PageProxy SelectPageByPath( string path ) {
            if( string.IsNullOrEmpty( path ) ) return null;

            TreeNode node = CreateNode( path, CreateNodeMode.returnExisting );
            if( node != null ) {
                tree.SelectedNode = node;
                node.EnsureVisible( );
                // Returns the node's Tag even when BeforeSelect cancelled the selection.
                return (PageProxy)node.Tag;
            }

            return null;
        }

        void IX3EditorPlugin.OnClosing( ) {
            // The result is not used: a refusing page shows its warning, but the saving steps
            // below still run.
            this.CanLeavePage( LeaveReason.close );

            m_editor.settings.currentUserRoot.SetValue( "SplitterDistance", splitter.SplitterDistance );
            // On a pageless node, currentPage is a DummyPageProxy whose path is null, and that
            // null is what gets stored.
            if( currentPage != null ) m_editor.settings.currentUserRoot.SetValue( "LastVisitedPage", currentPage.path );

            GameProfile profile = Program.settings.gameProfiles.loadedProfile;

            // Only a change of language code, data path or version triggers a reload.
            if( profile.langCode != m_oldProfile.langCode ||
                profile.path != m_oldProfile.path ||
                profile.version != m_oldProfile.version ) {
                Program.LoadGameData( );
            }
        }

        protected override void Dispose( bool disposing ) {
            // Disposes each right-panel child that is a settings page before the base disposal
            // runs.
            if( disposing ) {
                if( splitter != null ) {
                    foreach( Control c in splitter.Panel2.Controls ) {
                        if( c is IX3SettingsPage ) ( (IX3SettingsPage)c ).Dispose( );
                    }
                }

                if( components != null ) components.Dispose( );
            }

            base.Dispose( disposing );
        }
    }
}
