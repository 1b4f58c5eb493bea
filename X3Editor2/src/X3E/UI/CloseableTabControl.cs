using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using GALRALIX;
using GALRALIX.Properties;

namespace GALRALIX.X3E.UI
{
    /// <summary>
    /// Tab control with close buttons on each tab.
    /// </summary>
    internal class CloseableTabControl : EventTabControl
    {
        class CloseButtonStruct
        {
            public int index;
            public ButtonState state;

            public CloseButtonStruct()
            { }

            public CloseButtonStruct(int idx, ButtonState st)
            {
                index = idx;
                state = st;
            }
        }

        enum ButtonState
        {
            none,
            highlighted,
            clicked
        }

        CloseButtonStruct m_closeButton;

        /// <summary>
        /// Fires, when a tab is closed.
        /// </summary>
        public event Action<object, TabPage> TabPageClosed;

        /// <summary>
        /// Gets/sets current close button.
        /// </summary>
        CloseButtonStruct closeButton
        {
            get { return m_closeButton; }
            set
            {
                // Repaint only when the button appears, disappears or changes tab or state, not on
                // every mouse move.
                bool invalidate = (value == null ^ m_closeButton == null);
                if (value != null && m_closeButton != null) invalidate = m_closeButton.index != value.index || m_closeButton.state != value.state;
                m_closeButton = value;
                if (invalidate) Invalidate();
            }
        }

        /// <summary>
        /// Each button has location on control, tab button image will be rendered on.
        /// </summary>
        List<Point> m_imageMap = new List<Point>();

        /// <summary>
        /// Initializes a new instance of the GALRALIX.X3E.UI.CloseableTabControl class.
        /// </summary>
        public CloseableTabControl()
            : base()
        {
            // Owner drawing is needed for OnDrawItem to be called.
            this.DrawMode = TabDrawMode.OwnerDrawFixed;
        }

        /// <summary>
        /// Draws tab item with close button.
        /// </summary>
        /// <param name="e">DrawItemEventArgs object.</param>
        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            base.OnDrawItem(e);

            Point pt;
            Image img;

            Rectangle bounds = e.Bounds;
            // The 16 px close image sits 18 px from the tab's right edge and is centred
            // vertically. For example, a tab height of 22 gives Y = 3, or 8 on an unselected tab.
            pt = new Point(bounds.Right - 18, (e.Bounds.Height - 16) / 2);
            if ((e.State & DrawItemState.Selected) == 0)    //  Not selected tab, move button 5 pixels down
                pt.Y += 5;

            while (m_imageMap.Count < e.Index + 1) m_imageMap.Add(Point.Empty);
            // The map is indexed by tab index and grows as tabs are drawn; GetButton reads
            // positions from it.
            m_imageMap[e.Index] = pt;

            img = GALRALIX.Properties.Resources.small_close;
            if (closeButton != null && closeButton.index == e.Index)
            {
                switch (closeButton.state)
                {
                    case ButtonState.highlighted:

                        img = GALRALIX.Properties.Resources.small_close_focus;
                        break;

                    case ButtonState.clicked:

                        img = GALRALIX.Properties.Resources.small_close_clicked;
                        break;
                }
            }

            //  Draw close button
            e.Graphics.DrawImage(img, pt);
        }

        /// <summary>
        /// Called to process MouseMove events.
        /// </summary>
        /// <param name="a">MouseEventArgs object.</param>
        protected override void OnMouseMove(MouseEventArgs a)
        {
            base.OnMouseMove(a);

            // GetButton carries over the current state, so a pressed button stays pressed while
            // the pointer moves over it.
            CloseButtonStruct newbtn = GetButton(a.Location);
            if (newbtn != null)
            {
                if (newbtn.state == ButtonState.none)
                    newbtn.state = ButtonState.highlighted;
            }

            closeButton = newbtn;
            // The mouse is captured while over a button, so the move that leaves it still arrives
            // here and clears the highlight.
            Capture = (closeButton != null);
        }

        /// <summary>
        /// Gets control button using mouse position.
        /// </summary>
        /// <param name="location">Mouse position.</param>
        /// <returns>CloseButtonStruct object.</returns>
        CloseButtonStruct GetButton(Point location)
        {
            TabPage tab = HitTest(location);
            int tabIndex = tab == null ? -1 : TabPages.IndexOf(tab);

            if (tabIndex == -1)
                return null;

            // The hit area is the same 16 by 16 square the image is drawn in.
            Rectangle btn = new Rectangle(m_imageMap[tabIndex], new Size(16, 16));
            if (!btn.Contains(location))
                return null;

            return new CloseButtonStruct(tabIndex, closeButton != null && closeButton.index == tabIndex ? closeButton.state : ButtonState.none);
        }

        /// <summary>
        /// Mouse down on tab header.
        /// </summary>
        /// <param name="a">TabHeaderEventArgs object.</param>
        protected override void OnTabHeaderMouseDown(TabHeaderEventArgs a)
        {
            base.OnTabHeaderMouseDown(a);

            CloseButtonStruct btn = GetButton(a.location);
            if (btn != null) btn.state = ButtonState.clicked;
            closeButton = btn;
        }

        /// <summary>
        /// Mouse up on tab header.
        /// </summary>
        /// <param name="a">TabHeaderEventArgs object.</param>
        protected override void OnTabHeaderMouseUp(TabHeaderEventArgs a)
        {
            base.OnTabHeaderMouseUp(a);

            CloseButtonStruct btn = GetButton(a.location);
            // A tab closes only when the button is released over its close button.
            if (btn != null) btn.state = ButtonState.highlighted;
            closeButton = btn;

            if (btn != null)
                CloseTabPage(a.page);
        }

        /// <summary>
        /// Closes tab page.
        /// </summary>
        /// <param name="tabPage">TabPage object.</param>
        public void CloseTabPage(TabPage tabPage)
        {
            // The page is removed before the event fires, so handlers see it already gone.
            TabPages.Remove(tabPage);
            OnTabPageClosed(tabPage);
        }

        /// <summary>
        /// Called when a tab page is closed.
        /// </summary>
        /// <param name="tabPage">TabPage object that have been closed.</param>
        public virtual void OnTabPageClosed(TabPage tabPage)
        {
            if (TabPageClosed != null)
                TabPageClosed(this, tabPage);
        }
    }
}
