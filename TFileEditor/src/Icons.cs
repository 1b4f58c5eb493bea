/*
 * Keeps icons in named groups. Each group holds one shared sheet image, and each icon is a
 * rectangle cut from its parent group's sheet. An icon's image is copied out lazily on first read
 * and cached; an optional second rectangle is painted over the first. Setting either rectangle
 * discards the cached copy so that the next read rebuilds it. An icon must be added through
 * XIconGroup.Add, which sets its parent, before its image is read.
 */
using System;
using System.Drawing;
using System.Collections.Generic;

namespace GALRALIX.X3E.TFileEditor
{
	class XIcons : List<XIconGroup>, IDisposable
	{
		/// <summary>
		/// Hides List.Clear instead of overriding it, so the groups are disposed only when Clear is
		/// called through an XIcons reference.
		/// </summary>
		public void Clear()
		{
			foreach (XIconGroup p in this)
			{
				p.Dispose();
			}
			base.Clear();
		}
		public void Dispose()
		{
			Clear();
		}

		/// <summary>
		/// Matches group names exactly and case-sensitively, and returns the first match or null.
		/// Icon names inside a group are matched without regard to case.
		/// </summary>
		public XIconGroup Find(string groupName)
		{
			foreach (XIconGroup p in this)
			{
				if (p.name == groupName)
				{
					return p;
				}
			}
			return null;
		}
		public XIconGroup this[string groupName]
		{
			get
			{
				return Find(groupName);
			}
		}
	}

	class XIconGroup : List<XIcon>, IDisposable
	{
		private string m_name;
		public Image image = null;

		public string name { get { return m_name; } }

		public XIconGroup(string name)
		{
			m_name = name;
		}

		#region IDisposable Members

		/// <summary>
		/// Disposes only the group's sheet image; the icons' cached copies are left alone.
		/// </summary>
		public void Dispose()
		{
			if (image != null)
			{
				image.Dispose();
			}
			image = null;
		}
		
		#endregion

		/// <summary>
		/// Hides List.Add so the icon gets its parent link, which the image getter needs in order
		/// to reach the sheet.
		/// </summary>
		new public void Add(XIcon i)
		{
			base.Add(i);
			i.parent = this;
		}

		public XIcon this[string name]
		{
			get
			{
				foreach (XIcon p in this)
				{
					if (String.Compare(p.name, name, true) == 0)
					{
						return p;
					}
				}
				return null;
			}
		}
	}

	class XIcon : IDisposable
	{
		public XIconGroup parent;

		private string m_name;
		private Image m_image;
		private Rectangle m_rectangle;
		private Rectangle m_rectangle2;
		
		public Rectangle layer1Rectangle {
			get { return m_rectangle; }
			set { m_rectangle = value; ClearImage(); }
		}

		public Rectangle layer2Rectangle
		{
			get { return m_rectangle2; }
			set { m_rectangle2 = value; ClearImage(); }
		}

		public string name
		{
			get { return m_name; }
		}

		public XIcon(string name, Rectangle rect)
		{
			m_name = name;
			this.layer1Rectangle = rect;
		}

		public Image image
		{
			get
			{
				// Returns null until the parent group has a sheet image. For example, a layer 1
				// rectangle of (0,0,32,32) gives a 32x32 bitmap copied from that area.
				if (m_image == null && parent.image != null)
				{
					m_image = new Bitmap(m_rectangle.Size.Width, m_rectangle.Size.Height, parent.image.PixelFormat);
					var g = Graphics.FromImage(m_image);
					var dest = new Rectangle(Point.Empty, m_rectangle.Size);
					var src = m_rectangle;
					g.DrawImage(parent.image, dest, src, GraphicsUnit.Pixel);

					// The layer 2 area is drawn into the same destination, on top of layer 1, and
					// is scaled to layer 1's size if the two sizes differ; a zero width means
					// there is no second layer.
					if (m_rectangle2.Width > 0)
					{
						src = m_rectangle2;
						g.DrawImage(parent.image, dest, src, GraphicsUnit.Pixel);
					}

					g.Dispose();
				}
				return m_image;
			}
		}

		private void ClearImage()
		{
			if (m_image != null )
			{
				m_image.Dispose();
			}
			m_image = null;
		}

		#region IDisposable Members

		public void Dispose()
		{
			ClearImage();
		}

		#endregion
	}
}
