/*
 * An owner-drawn combo box whose entries are ComboBoxItem objects, each with its own text,
 * colours, font, image, alignment and a selectable flag. Callers hand arbitrary data objects to
 * BetterComboBox.Items. A traits object turns each one into a ComboBoxItem, and the original
 * object is kept in the item's tag, which SelectedValue, IndexOf and the sort comparer work on.
 * ItemsCollection wraps the base ObjectCollection, keeps it sorted when a sortComparer is set and
 * tracks the widest item so the drop-down list can be widened through a Win32 message. Painting is
 * passed from the control's owner-draw override to each item's Draw.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace GALRALIX.UI
{
	/// <summary>
	/// A zero alpha in foreColor or backColor, or a null font, means the item uses what the control
	/// passes in. parent must be set before Measure runs, because a null font falls back to
	/// parent.Font.
	/// </summary>
	public class ComboBoxItem
	{
		private string m_text;
		private object m_tag;
		public Font font;
		public Color foreColor;
		public Color backColor;
		public Image image;
		public StringAlignment textAlign;
		public ComboBox parent;
		public string text
		{
			get { return m_text;}
			set { m_text = value;}
		}

		public object tag
		{
			get { return m_tag;}
			set { m_tag = value;}
		}

		/// <summary>
		/// Items with selectable false are still listed and drawn, but
		/// BetterComboBox.OnSelectedIndexChanged will not keep them selected.
		/// </summary>
		public bool selectable = true;

		public ComboBoxItem()
		{
		}

		public ComboBoxItem(string text)
		{
			this.text = text;
		}

		public override string ToString()
		{
			return text;
		}

		private StringFormat GetStringFormat()
		{
			return new StringFormat {Alignment = textAlign};
		}

		/// <summary>
		/// The width is the text width plus the image scaled down to the text height, keeping its
		/// aspect ratio, and images are never scaled up. For example, 60x15 text with a 32x32 image
		/// makes the image 15x15, giving 75x15.
		/// </summary>
		public virtual Size Measure(Graphics gr)
		{
			bool drawImage = true;
			SizeF textSize = gr.MeasureString(text, (font != null) ? font : parent.Font, int.MaxValue, GetStringFormat());
			SizeF imageSize = SizeF.Empty;
			if (drawImage && image != null)
			{
				imageSize.Height = Math.Min(textSize.Height, image.Height);
				float scaleFactor = imageSize.Height / image.Height;
				imageSize.Width = image.Width * scaleFactor;
			}
			return new Size((int)Math.Ceiling(textSize.Width + imageSize.Width), (int)Math.Ceiling(textSize.Height));
		}

		/// <summary>
		/// Fills the bounds, draws the focus rectangle, draws the image at the left edge scaled to
		/// fit the row, then draws the text in the remaining space. For example, a 32x24 image in a
		/// 16-pixel row becomes 21x16 (16/24 of 32 is 21.33, rounded), so the text starts 21 pixels
		/// in.
		/// </summary>
		public virtual void Draw(DrawItemEventArgs e)
		{
			SolidBrush back = new SolidBrush((backColor.A != 0) ? backColor : e.BackColor);
			SolidBrush fore = new SolidBrush((foreColor.A != 0) ? foreColor : e.ForeColor);

			e.Graphics.FillRectangle(back, e.Bounds);
			e.DrawFocusRectangle();
			int imageW = 0;
			if (image != null)
			{
				Size imageSize = new Size();
				imageSize.Height = Math.Min(e.Bounds.Height, image.Height);
				float scaleFactor = (float)imageSize.Height / (float)image.Height;
				imageSize.Width = (int)Math.Round(image.Width * scaleFactor);
				e.Graphics.DrawImage(image, new Rectangle(e.Bounds.Location, imageSize));
				imageW = imageSize.Width;
			}
			Rectangle textRect = e.Bounds;
			textRect.X += imageW;
			textRect.Width -= imageW;
			e.Graphics.DrawString(this.text, (this.font != null) ? this.font : e.Font, fore, textRect, GetStringFormat());
			back.Dispose();
			fore.Dispose();
		}
	}

	/// <summary>
	/// The non-generic entry point checks that the object is a T, though null passes the check, and
	/// forwards to the virtual CreateItem(T). Subclasses override that method to build richer
	/// items; the default shows o.ToString().
	/// </summary>
	public class ComboBoxTraits<T> : IComboBoxTraits
	{
		ComboBoxItem IComboBoxTraits.CreateItem(object o)
		{
			if (o != null && !typeof(T).IsInstanceOfType(o))
				throw new ArgumentException(string.Format("Invalid object type passed to combobox:\n{0} cannot be casted to {1}", o.GetType().FullName, typeof(T).FullName));
			return CreateItem((T)o);
		}

		public virtual ComboBoxItem CreateItem(T o)
		{
			return new ComboBoxItem(o.ToString());
		}
	}

	public class DefultComboBoxTraits : IComboBoxTraits
	{
		public DefultComboBoxTraits(string displayMember)
		{
			m_displayMember = displayMember;
		}

		/// <summary>
		/// The item's text is the value of the named public property, or of the named public field
		/// if there is no such property, read by reflection and converted with Convert.ToString.
		/// ItemsCollection.CreateItem sets the tag afterwards.
		/// </summary>
		public ComboBoxItem CreateItem(object o)
		{
			Type type = o.GetType();
			MemberInfo member = (MemberInfo)type.GetProperty(m_displayMember);
			if (member == null)
				member = (MemberInfo)type.GetField(m_displayMember);
			if (member == null)
				throw new ApplicationException(string.Format("Cannot find public field or property '{0}' in {1}.", m_displayMember, type.FullName));
			string text;
			if (member is PropertyInfo)
				text = Convert.ToString(((PropertyInfo)member).GetValue(o, null));
			else
				text = Convert.ToString(((FieldInfo)member).GetValue(o));
			return new ComboBoxItem(text);
		}

		string m_displayMember;
	}

	public class BetterComboBox : ComboBox
	{
		private IComboBoxTraits m_traits;
		private ItemsCollection m_items;
		/// <summary>
		/// Hides ComboBox.Items rather than overriding it, so code holding the control as a plain
		/// ComboBox reaches the underlying ObjectCollection and skips traits, sorting and width
		/// tracking.
		/// </summary>
		public ItemsCollection Items
		{
			get { return m_items;}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IComboBoxTraits traits
		{
			get { return m_traits;}
			set { m_traits = value;}
		}

		/// <summary>
		/// When non-null, every Add and AddRange re-sorts the whole list. The comparer receives the
		/// items' tags, not the ComboBoxItem objects.
		/// </summary>
		private IComparer m_sortComparer;
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IComparer sortComparer
		{
			get { return m_sortComparer;}
			set { m_sortComparer = value;}
		}

		/// <summary>
		/// IndexOf only tests for equality with this comparer, so a replacement need only return 0
		/// for a match.
		/// </summary>
		private IComparer m_equalityComparer = new DefaultEqualityComaprer();
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IComparer equalityComparer
		{
			get { return m_equalityComparer;}
			set { m_equalityComparer = value;}
		}

		/// <summary>
		/// Gets the tag of the selected item, which is the data object the item was made from.
		/// Setting looks the value up with Items.IndexOf, so an unknown value sets SelectedIndex to
		/// -1 and clears the selection.
		/// </summary>
		public object SelectedValue
		{
			get
			{
				if (SelectedItem is ComboBoxItem)
					return ((ComboBoxItem)SelectedItem).tag;
				return null;
			}
			set
			{
				int i = Items.IndexOf(value);
				SelectedIndex = i;
			}
		}

		bool m_bAutoWidth;
		public bool autoWidth
		{
			get { return m_bAutoWidth;}
			// Turning this on measures every item right away. In both cases the drop-down width is
			// sent again from the last measured width, so turning it off leaves the widened list
			// as it was.
			set
			{
				m_bAutoWidth = value;
				if (value)
					Items.CalculateDropdownWidth();
				Items.SetDroppedWidth();
			}
		}

		public BetterComboBox()
		{
			m_items = new ItemsCollection(this);
			DrawMode = DrawMode.OwnerDrawFixed;
		}

		/// <summary>
		/// Also sets the collection's updating flag, so AddRange and CalculateDropdownWidth skip
		/// measuring until EndUpdate, which measures once if autoWidth is on.
		/// </summary>
		public void BeginUpdate()
		{
			Items.BeginUpdate();
			base.BeginUpdate();
		}

		public void EndUpdate()
		{
			Items.EndUpdate();
			base.EndUpdate();
		}

		public void Load(IEnumerable data)
		{
			BeginUpdate();
			Items.Clear();
			Items.AddRange(data);
			EndUpdate();
		}

		/// <summary>
		/// The last index accepted as selectable. It is -1 until one is chosen, so rejecting the
		/// first pick clears the selection.
		/// </summary>
		int m_oldIndex = -1;

		/// <summary>
		/// Re-adds the same item objects to the base list so the control rebuilds its entries from
		/// their current state, then recomputes the drop-down width when autoWidth is set.
		/// </summary>
		public void Refresh()
		{
			ArrayList list = new ArrayList(Items);
			base.BeginUpdate();
			base.Items.Clear();
			foreach (ComboBoxItem item in list)
				base.Items.Add(item);
			base.EndUpdate();
			if (autoWidth)
			{
				Items.CalculateDropdownWidth();
				Items.SetDroppedWidth();
			}
			base.Refresh();
		}

		protected override void OnMeasureItem(MeasureItemEventArgs e)
		{
			if (e.Index == -1)
				return;
			Size s = Items.MeasureItem(e.Graphics, Items[e.Index], false);
			e.ItemWidth = s.Width;
			e.ItemHeight = s.Height;
		}

		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			if (e.Index == -1)
				return;
			ComboBoxItem item = Items[e.Index];
			item.Draw(e);
		}

		/// <summary>
		/// A pick of an unselectable item is undone by restoring m_oldIndex. That assignment
		/// re-enters this method with the restored index, which takes the else path and raises the
		/// event, so listeners never see the unselectable index.
		/// </summary>
		protected override void OnSelectedIndexChanged(EventArgs e)
		{
			if (SelectedIndex != -1 && !Items[SelectedIndex].selectable)
			{
				SelectedIndex = m_oldIndex;
				return;
			}
			else
				m_oldIndex = SelectedIndex;
			base.OnSelectedIndexChanged (e);
		}

		public class ItemsCollection : ICollection
		{
			/// <summary>
			/// Win32 CB_SETDROPPEDWIDTH sets the minimum pixel width of the drop-down list,
			/// separately from the control's own width.
			/// </summary>
			const int CB_SETDROPPEDWIDTH = 0x0160;

			[DllImport("user32.dll", CharSet = CharSet.Auto)]
			static extern int SendMessage(IntPtr hWnd, int wMsg, int wParam, int lParam);

			ComboBox.ObjectCollection m_items;
			BetterComboBox m_parent;
			bool m_bUpdating;
			int m_width;

			IComboBoxTraits traits
			{
				get {return m_parent.traits;}
			}

			internal ItemsCollection(BetterComboBox parent)
			{
				m_parent = parent;
				m_items = ((ComboBox)parent).Items;
			}

			internal void BeginUpdate()
			{
				m_bUpdating = true;
			}

			/// <summary>
			/// The updating flag is a bool, not a counter, so nested calls do not stack and the
			/// first EndUpdate ends the whole update.
			/// </summary>
			internal void EndUpdate()
			{
				if (m_bUpdating == false)
					return;
				m_bUpdating = false;
				if (m_parent.autoWidth)
				{
					CalculateDropdownWidth();
					SetDroppedWidth();
				}
			}

			#region ICollection Members

			bool ICollection.IsSynchronized
			{
				get {return false;}
			}

			public int Count
			{
				get {return m_items.Count;}
			}

			public void CopyTo(Array array, int index)
			{
				m_items.CopyTo((object[])array, index);
			}

			object ICollection.SyncRoot
			{
				get {return null;}
			}

			#endregion

			#region IEnumerable Members

			public IEnumerator GetEnumerator()
			{
				return m_items.GetEnumerator();
			}

			#endregion

			public ComboBoxItem this[int index]
			{
				get { return (ComboBoxItem)m_items[index];}
				set { m_items[index] = value;}
			}
			
			public void Clear()
			{
				m_items.Clear();
			}

			private void AssertTraits()
			{
				if (traits == null)
					throw new ArgumentNullException("traits", "Traits are not set.");
			}

			/// <summary>
			/// A ComboBoxItem passes through unchanged; any other object needs traits and becomes
			/// the new item's tag. Exceptions from the traits are wrapped with the traits type
			/// name, keeping the original as InnerException.
			/// </summary>
			private ComboBoxItem CreateItem(object o)
			{
				ComboBoxItem item;
				if (o is ComboBoxItem)
					item = (ComboBoxItem)o;
				else
				{
					AssertTraits();
					try
					{
						item = traits.CreateItem(o);
						item.tag = o;
					}
					catch (Exception ex)
					{
						throw new ApplicationException(string.Format("{0}.CreateItem threw exception:\n{1}", traits.GetType().FullName, ex.Message), ex);
					}
				}
				item.parent = m_parent;
				return item;
			}

			public void Add(object item)
			{
				Add(CreateItem(item));
			}

			/// <summary>
			/// With a sortComparer, the whole list is copied, sorted by tag and refilled through
			/// AddRange, so the new item lands in sorted position. Outside an update, the tracked
			/// width grows to fit this item whether or not autoWidth is set.
			/// </summary>
			public void Add(ComboBoxItem item)
			{
				item.parent = m_parent;
				m_items.Add(item);
				if (m_parent.sortComparer != null)
				{
					ArrayList list = new ArrayList(this);
					list.Sort(new ComparerProxy(m_parent.sortComparer));
					Clear();
					AddRange(list);
				}
				if (!m_bUpdating)
				{
					Graphics gr = Graphics.FromHwnd(m_parent.Handle);
					m_width = Math.Max(m_width, MeasureItem(gr, item, true).Width);
					gr.Dispose();
				}
			}

			public void Insert(int index, object item)
			{
				Insert(index, CreateItem(item));
			}

			/// <summary>
			/// Puts the item exactly at index, even when a sortComparer is set, and leaves the
			/// tracked width unchanged.
			/// </summary>
			public void Insert(int index, ComboBoxItem item)
			{
				m_items.Insert(index, item);
			}

			/// <summary>
			/// With a sortComparer, the existing items go into the list first, everything is sorted
			/// by tag, and the base list is cleared and refilled; without one, the new items are
			/// appended. m_width restarts at 0 and counts only this list's items, and only outside
			/// an update with autoWidth on.
			/// </summary>
			public void AddRange(IEnumerable items)
			{
				ArrayList list;
				if (m_parent.sortComparer != null)
					list = new ArrayList(m_items);
				else
					list = new ArrayList();
				foreach (object o in items)
					list.Add(CreateItem(o));
				if (m_parent.sortComparer != null)
					list.Sort(new ComparerProxy(m_parent.sortComparer));
				if (m_parent.sortComparer != null)
					m_items.Clear();
				Graphics gr = Graphics.FromHwnd(m_parent.Handle);
				m_width = 0;
				foreach (ComboBoxItem item in list)
				{
					m_items.Add(item);
					if (m_bUpdating == false && m_parent.autoWidth)
						m_width = Math.Max(m_width, MeasureItem(gr, item, true).Width);
				}
				if (m_width != 0)
					SetDroppedWidth();
			}

			/// <summary>
			/// A ComboBoxItem argument matches by reference; any other value is compared with each
			/// item's tag through equalityComparer. The first match wins, so duplicates yield the
			/// lowest index, and no match gives -1.
			/// </summary>
			public int IndexOf(object item)
			{
				int i;
				for (i = 0; i < Count; ++i)
				{
					ComboBoxItem o = (ComboBoxItem)this[i];
					if (item is ComboBoxItem)
					{
						if (o == item)
							break;
					}
					else
					{
						if (m_parent.equalityComparer.Compare(o.tag, item) == 0)
							break;
					}
				}
				return (i >= Count)? -1 : i;
			}

			public void Remove(object item)
			{
				int index = IndexOf(item);
				if (index >= 0)
					RemoveAt(index);
			}

			public void RemoveAt(int index)
			{
				m_items.RemoveAt(index);
			}

			/// <summary>
			/// Unwraps each ComboBoxItem to its tag so the user's comparer sorts by the data
			/// objects. A null item becomes a null argument.
			/// </summary>
			class ComparerProxy : IComparer
			{
				IComparer m_comparer;

				public ComparerProxy(IComparer comparer)
				{
					m_comparer = comparer;
				}

				public int Compare(object x, object y)
				{
					ComboBoxItem x1 = (ComboBoxItem)x;
					ComboBoxItem y1 = (ComboBoxItem)y;
					return m_comparer.Compare((x1 != null)? x1.tag : null, (y1 != null)? y1.tag : null);
				}
			}

			/// <summary>
			/// Does nothing during an update, because EndUpdate calls it afterwards; otherwise it
			/// rescans every item from zero.
			/// </summary>
			internal void CalculateDropdownWidth()
			{
				if (m_bUpdating)
					return;
				m_width = 0;
				Graphics gr = Graphics.FromHwnd(m_parent.Handle);
				foreach (ComboBoxItem item in this)
					m_width = Math.Max(m_width, MeasureItem(gr, item, true).Width);
				gr.Dispose();
			}

			/// <summary>
			/// Adds 20 pixels of padding to the widest item, so 130 becomes 150.
			/// </summary>
			internal void SetDroppedWidth()
			{
				SetDroppedWidth(m_width + 20);
			}

			internal void SetDroppedWidth(int width)
			{
				SendMessage(m_parent.Handle, CB_SETDROPPEDWIDTH, width, 0);
			}

			internal Size MeasureItem(Graphics gr, ComboBoxItem item, bool includeImage)
			{
				return item.Measure(gr);
			}
		}

		/// <summary>
		/// Returns 0 when both values are null or x.Equals(y), and 1 otherwise, never a negative
		/// value. It can test equality for IndexOf but cannot order items.
		/// </summary>
		public class DefaultEqualityComaprer : IComparer
		{
			#region IComparer Members

			public int Compare(object x, object y)
			{
				if (x == null && y == null)
					return 0;
				else if (x == null || y == null)
					return 1;
				if (!x.Equals(y))
					return 1;
				return 0;
			}

			#endregion
		}
	}
}
