using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using GALRALIX.X3E.ObjectProperties;

namespace GALRALIX.X3E.TFileEditor
{
	/// <summary>
	/// Object view that shows the object's icon (from the game's icon textures) below the properties.
	/// </summary>
	internal class ObjectWithIconView : ObjectView
	{
		/// <summary>
		/// Shared by every instance. The stored value is the icon name, which is picked from
		/// m_iconNames.
		/// </summary>
		public static readonly ObjectProperty PROP_ICON = new ObjectProperty("Icon", ObjectPropertyType.String, ObjectPropertyType.List);

		protected PictureBox iconBox;

		private WeaponIcons m_icons;
		private List<string> m_iconNames = new List<string>();

		public ObjectWithIconView()
		{
			this.iconBox = new PictureBox();
			((System.ComponentModel.ISupportInitialize)(this.iconBox)).BeginInit();
			this.mainSplitter.Panel1.SuspendLayout();
			// Undocked and given a fixed size so the icon box fits below it. The four-way anchor
			// keeps it stretching with the panel.
			this.propView.Dock = DockStyle.None;
			this.propView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.propView.Size = new Size(526, 198);
			this.iconBox.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			// For a 526 x 198 property view, x 462 = 526 - 64 and y 202 = 198 + 4 put the 64-wide
			// box under its bottom-right corner.
			this.iconBox.Location = new Point(462, 202);
			this.iconBox.Name = "iconBox";
			this.iconBox.Size = new Size(64, 38);
			this.iconBox.SizeMode = PictureBoxSizeMode.Zoom;
			this.iconBox.TabStop = false;
			this.mainSplitter.Panel1.Controls.Add(this.iconBox);
			((System.ComponentModel.ISupportInitialize)(this.iconBox)).EndInit();
			this.mainSplitter.Panel1.ResumeLayout(false);
		}

		/// <summary>
		/// Sets up the subtype property and loads the icons once the file's version is known.
		/// </summary>
		/// <param name="stringSubtype">Subtypes are names chosen from a list (else raw values).</param>
		/// <param name="x3tcIcons">Icons come from the X3TC weapon icon section.</param>
		protected void Init(bool stringSubtype, bool x3tcIcons)
		{
			if (stringSubtype)
			{
				PROP_SUBTYPE = new ObjectProperty("Subtype", ObjectPropertyType.String, ObjectPropertyType.List);
			}

			// Reads the editor's file system through m_container, so this must run after the
			// container is set.
			m_icons = new WeaponIcons();
			m_icons.Load(m_container.editor.fileSystem, x3tcIcons ? GameVersion.MajorVersion.SwC : GameVersion.MajorVersion.X3);
			// Cleared first so that calling Init again does not duplicate names.
			m_iconNames.Clear();
			foreach (XIcon icon in m_icons.weapons)
			{
				if (IsValidIconName(icon.name))
				{
					m_iconNames.Add(icon.name);
				}
			}
		}

		/// <summary>Tells whether the icon belongs to this kind of object.</summary>
		protected virtual bool IsValidIconName(string name)
		{
			return true;
		}

		/// <summary>Shows the named icon (or nothing if the icon is unknown).</summary>
		protected void ShowIcon(string name)
		{
			XIcon icon = (m_icons == null || name == null) ? null : m_icons.weapons[name];
			iconBox.Image = icon == null ? null : icon.image;
		}

		protected override IList<string> GetPossibleValues(ObjectProperty prop)
		{
			if (prop == PROP_ICON)
			{
				return m_iconNames;
			}
			return base.GetPossibleValues(prop);
		}

		protected override bool ConvertValueToListIndex(ObjectProperty prop, object value, ref int index)
		{
			if (prop == PROP_ICON)
			{
				// A name removed by IsValidIconName gives -1 and false, and is not passed on to
				// the base class.
				index = m_iconNames.IndexOf(Convert.ToString(value));
				return index >= 0;
			}
			return base.ConvertValueToListIndex(prop, value, ref index);
		}

		protected override object ConvertListIndexToValue(ObjectProperty prop, int index)
		{
			if (prop == PROP_ICON)
			{
				// The index must come from m_iconNames; an out-of-range index throws.
				return m_iconNames[index];
			}
			return base.ConvertListIndexToValue(prop, index);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && m_icons != null)
			{
				m_icons.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
