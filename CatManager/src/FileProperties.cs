using System.Drawing;
using System.Windows.Forms;
using GALRALIX.X2Core.HFS;

namespace GALRALIX.X3E.CatManager
{
	/// <summary>
	/// Shows the properties of a file or directory; a new name renames it.
	/// </summary>
	internal class FileProperties : RowDialog
	{
		HfsNode m_node;
		TextBox m_name;

		public DialogResult ShowDialog(IWin32Window owner, FileIconRetriever icons, HfsNode node)
		{
			m_node = node;
			Text = "Properties of " + node.name;
			Icon icon = icons.GetFileIcon(node, true);
			if(icon != null)
				AddRow(null, new PictureBox { Image = icon.ToBitmap(), SizeMode = PictureBoxSizeMode.AutoSize });
			// The box is read-only when the node has any readOnlyMask constraint bit, so OnOK then
			// sees the unchanged name and does nothing.
			m_name = AddRow("Name:", new TextBox { Text = node.name, ReadOnly = (node.constraints & HfsConstraints.readOnlyMask) != 0 });
			// The path is always shown with a leading backslash, so a node without a parent shows
			// just "\".
			AddValue("Location:", "\\" + (node.parent != null ? node.parent.GetFullPath(true) : ""));

			HfsFile file = node as HfsFile;
			if(file != null)
			{
				X2Core.X2FD.FileInfo info = file.GetFileInfo();
				AddValue("Type:", "File");
				AddValue("Size:", string.Format("{0} ({1:N0} bytes)", FileSize.ToString(info.size), info.size));
				AddValue("Stored size:", string.Format("{0} ({1:N0} bytes)", FileSize.ToString(info.physicalSize), info.physicalSize));
				AddValue("Compression:", file.compression.ToString());
				AddValue("Modified:", info.GetModificationTime().ToString());
				AddValue("Source:", file.physicalName);
			}
			else
			{
				AddValue("Type:", "Directory");
				AddValue("Contains:", string.Format("{0} items", ((HfsDirectory)node).count));
			}
			return ShowDialog(owner);
		}

		void AddValue(string label, string value)
		{
			AddRow(label, new TextBox { Text = value, ReadOnly = true, BorderStyle = BorderStyle.None });
		}

		protected override void OnOK()
		{
			// An unchanged name skips both the rename and taking the source lock.
			if(m_name.Text == m_node.name)
				return;
			Hfs fs = m_node.root;
			// The source stays locked for the rename, and the finally block releases it even when
			// Rename throws.
			fs.LockSource();
			try
			{
				m_node.Rename(m_name.Text);
			}
			finally
			{
				fs.UnlockSource();
			}
		}
	}
}
