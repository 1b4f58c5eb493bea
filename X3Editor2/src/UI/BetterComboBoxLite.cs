/*
 * Owner-drawn combo box that casts each item to IComboboxBoxItem and lets it render itself,
 * skipping index -1, which means no item.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Text;

namespace GALRALIX.UI
{
    class BetterComboBoxLite : System.Windows.Forms.ComboBox
    {
        public BetterComboBoxLite()
        {
            DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
        }

        protected override void OnDrawItem(System.Windows.Forms.DrawItemEventArgs e)
        {
            if(e.Index > -1)
                ((IComboboxBoxItem)Items[e.Index]).Render(e);
        }
    }
}
