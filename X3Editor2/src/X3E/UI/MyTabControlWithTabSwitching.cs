/*
 * A tab control that keeps its pages in most-recently-used order and lets Ctrl+Tab and
 * Ctrl+Shift+Tab cycle through them in that order rather than in strip order. The nested
 * MyTabCollection wraps the base TabPages and calls back into the control, so tabOrder follows
 * pages added, removed or cleared through it. Pressing a key with Ctrl down records the selected
 * page's position, and each Tab press moves currentTabIndex through tabOrder and selects that
 * page. Releasing Ctrl moves the reached page to the front. A selection made outside a cycle also
 * moves that page to the front.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace GALRALIX.X3E.UI
{
    internal class MyTabControlWithTabSwitching : CloseableTabControl
    {
        /// <summary>
        /// True only while HandleTabSwitch sets SelectedTab, so OnSelected leaves tabOrder
        /// unchanged during a cycle.
        /// </summary>
        bool switching;
        int originalTabIndex;
        /// <summary>
        /// Position in tabOrder, not in the tab strip; -1 once the last page is removed.
        /// </summary>
        int currentTabIndex;

        public class MyTabCollection : IList<TabPage>
        {
            private MyTabControlWithTabSwitching parent;
            private TabControl.TabPageCollection m_col;

            /// <summary>
            /// Set only while the base collection removes a page, so OnSelected ignores the
            /// selection change that the removal raises.
            /// </summary>
            public bool removingPage { get; private set; }

            internal MyTabCollection(MyTabControlWithTabSwitching parent)
            {
                this.parent = parent;
                m_col = ((TabControl)parent).TabPages;
            }

            #region IList Members

            public int IndexOf(TabPage item)
            {
                return m_col.IndexOf(item);
            }

            /// <summary>
            /// A negative index appends the page, which is how Add works. In every case the page
            /// goes to the end of tabOrder as the least recently used.
            /// </summary>
            public void Insert(int index, TabPage item)
            {
                if (index < 0)
                {
                    m_col.Add(item);
                }
                else
                {
                    m_col.Insert(index, item);
                }
                parent.OnPageAdded(item);
            }

            public void RemoveAt(int index)
            {
                // Goes through Remove so that the removing flag and the tabOrder update also apply
                // here.
                Remove(m_col[index]);
            }

            public TabPage this[int index]
            {
                get
                {
                    return m_col[index];
                }
                set
                {
                    m_col[index] = value;
                }
            }

            #endregion

            #region ICollection Members

            public void Add(TabPage item)
            {
                Insert(-1, item);
            }

            public void Clear()
            {
                // Empties the history together with the pages.
                m_col.Clear();
                parent.OnPagesRemoved();
            }

            public bool Contains(TabPage item)
            {
                return m_col.Contains(item);
            }

            /// <summary>
            /// Copies the pages in strip order from arrayIndex onward; for example, 3 pages with
            /// arrayIndex 2 fill slots 2 to 4.
            /// </summary>
            public void CopyTo(TabPage[] array, int arrayIndex)
            {
                int idx = 0;
                while (idx < m_col.Count)
                {
                    array[arrayIndex++] = this[idx++];
                }

            }

            public int Count
            {
                get { return m_col.Count; }
            }

            public bool IsReadOnly
            {
                get { return m_col.IsReadOnly; }
            }

            public bool Remove(TabPage item)
            {
                removingPage = true;
                m_col.Remove(item);
                removingPage = false;
                // Runs after the flag is cleared, so the selection it makes in OnPageRemoved is
                // seen normally by OnSelected.
                parent.OnPageRemoved(item);
                return true;
            }

            #endregion

            #region IEnumerable<TabPage> Members

            public IEnumerator<TabPage> GetEnumerator()
            {
                return new TypedEnumerator<TabPage>(m_col.GetEnumerator());
            }

            #endregion

            #region IEnumerable Members

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }


            #endregion

            /// <summary>
            /// Adapts the non-generic page enumerator by casting each item to T; Dispose has
            /// nothing to release.
            /// </summary>
            class TypedEnumerator<T> : IEnumerator<T>
            {
                private System.Collections.IEnumerator en;

                public TypedEnumerator(System.Collections.IEnumerator en)
                {
                    this.en = en;
                }

                public T Current
                {
                    get { return (T)en.Current; }
                }

                public void Dispose()
                {
                }

                object System.Collections.IEnumerator.Current
                {
                    get { return en.Current; }
                }

                public bool MoveNext()
                {
                    return en.MoveNext();
                }

                public void Reset()
                {
                    en.Reset();
                }
            }
        }

        public MyTabControlWithTabSwitching.MyTabCollection TabPages { get; private set; }

        /// <summary>
        /// Most recently used page first; index 0 is the page selected before the current cycle
        /// began.
        /// </summary>
        List<TabPage> tabOrder = new List<TabPage>();

        public MyTabControlWithTabSwitching()
            : base()
        {
            TabPages = new MyTabControlWithTabSwitching.MyTabCollection(this);
        }

        private void OnPageAdded(TabPage page)
        {
            tabOrder.Add(page);
        }

        private void OnPageRemoved(TabPage page)
        {
            tabOrder.Remove(page);
            // After a removal the most recently used remaining page is selected and the cycle
            // restarts from it. With no pages left, -1 stops SwitchingEnded from reordering.
            currentTabIndex = 0;
            if (tabOrder.Count > 0)
            {
                this.SelectedTab = tabOrder[currentTabIndex];
            }
            else
            {
                currentTabIndex = -1;
            }
        }

        private void OnPagesRemoved()
        {
            tabOrder.Clear();
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Any key pressed with Ctrl restarts the cycle from the selected page, so the position
            // is taken fresh at every press.
            if (((int)keyData & (int)Keys.Control) > 0)
            {
                SwithingStarted();
                // Drops Shift and Ctrl and tests what is left; Ctrl+Shift+Tab becomes Tab and
                // steps backward, while Ctrl+Alt+Tab is passed on to the base.
                if ((keyData & ~ (Keys.Shift | Keys.Control)) == Keys.Tab)
                {
                    HandleTabSwitch(keyData);
                    return true;
                }
                else
                {
                    return base.ProcessCmdKey(ref msg, keyData);
                }
            }
            else
            {
                return base.ProcessCmdKey(ref msg, keyData);
            }
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            // Releasing Ctrl ends the cycle and commits the page reached.
            if (e.KeyData == Keys.ControlKey)
            {
                SwitchingEnded();
            }
            base.OnKeyUp(e);
        }

        void SwithingStarted()
        {
            originalTabIndex = tabOrder.IndexOf(this.SelectedTab);
            currentTabIndex = originalTabIndex;
        }

        void SwitchingEnded()
        {
            if (currentTabIndex == -1) return;
            // Example: with tabOrder [A,B,C] and two forward presses from A, currentTabIndex is 2
            // and the result is [C,A,B].
            TabPage page = tabOrder[currentTabIndex];
            tabOrder.RemoveAt(currentTabIndex);
            tabOrder.Insert(0, page);
        }

        void HandleTabSwitch(Keys keyData)
        {
            HandleTabSwitch((keyData & Keys.Shift) == 0);
        }

        void HandleTabSwitch(bool forward)
        {
            // Wraps around using the page count. With 3 pages, forward from 2 gives 0 and backward
            // from 0 gives 2.
            if (this.TabPages.Count == 0) return;
            if (forward)
            {
                currentTabIndex++;
                currentTabIndex %= this.TabPages.Count;
            }
            else
            {
                currentTabIndex--;
                if (currentTabIndex < 0)
                {
                    currentTabIndex = this.TabPages.Count - 1;
                }
            }
            switching = true;
            this.SelectedTab = tabOrder[currentTabIndex];
            switching = false;
        }

        protected override void OnSelected(TabControlEventArgs e)
        {
            // Skips both the base handler and the reordering while a page is being removed.
            if (this.TabPages.removingPage) return;
            base.OnSelected(e);
            if (!switching)
            {
                if(e.TabPage != null) {
                    // A selection made outside a cycle, by mouse or by code, moves the page to the
                    // front.
                    tabOrder.Remove(e.TabPage);
                    tabOrder.Insert(0, e.TabPage);
                }
            }
        }

        /// <summary>
        /// Discards the usage history and restores the strip order of the wrapped collection.
        /// </summary>
        public void ResetTabSelectionHistory()
        {
            tabOrder.Clear();
            tabOrder.AddRange(this.TabPages);
        }
    }
}
