/*
 * An element node of the rendered tree. It owns its child list, attribute list and authored style,
 * and holds a computed style. It stores its offset relative to its parent and its measured size.
 * The absolute rectangle is rebuilt on each read by walking up the parent chain.
 */
using System;
using System.Drawing;

namespace GALRALIX.X3E.TextResourceEditor.Renderer
{
	/// <summary>
	/// Az xsd-beli egy-egy elemhez tartozik.
	/// </summary>
	internal partial class Element: IDisposable
	{
		#region Fields

		private ComputedStyle m_computedStyle;

		public string elementName;
		public Point offset;
		public Size size;
		public Element parent;

		#endregion

		#region Properties

		public ElementList children { get; private set; }
		public AttributeList attributes { get; private set; }
		public Style style { get; private set; }

		public ComputedStyle computedStyle
		{
			get { return m_computedStyle; }
			// The OnStyleChanged hook runs only for a non-null value, so assigning null (as when
			// disposing) skips it.
			set
			{
				m_computedStyle = value;
				if (value != null)
				{
					OnStyleChanged();
				}
			}
		}

		public Rectangle rectangle
		{
			get
			{
				// Recursion up to the root: if the parent sits at (10,5) and the offset is (3,4),
				// the location is (13,9).
				Point absPos = (parent == null ? Point.Empty : parent.rectangle.Location);
				return new Rectangle(absPos.X + offset.X, absPos.Y + offset.Y, size.Width, size.Height);
			}
		}
		#endregion

		#region Constructors

		public Element()
		{
			children = new ElementList(this);
			attributes = new AttributeList();
			style = new Style();
		}

		public Element(string name)
		{
			children = new ElementList(this);
			attributes = new AttributeList();
			style = new Style();
			elementName = name;
		}
		#endregion

		#region Methods

		public override string ToString()
		{
			return string.Format("[{0}]", elementName);
		}
		#endregion

		#region Protected methods

		protected virtual void OnStyleChanged()
		{
		}
		#endregion
	}
}
