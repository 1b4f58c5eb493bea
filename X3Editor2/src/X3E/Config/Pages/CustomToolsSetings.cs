/*
 * Edits the tool list in Program.settings.customTools through the list-and-rows layout of
 * SettingsPage. Selecting a tool stores the rows into the previous one and loads the new one.
 * Closing the page writes the rows back and saves the list.
 */
using System.Windows.Forms;

namespace GALRALIX.X3E.Config.Pages
{
	/// <summary>The tools the main window's Tools menu runs.</summary>
	internal class CustomToolsSetings : SettingsPage
	{
		private Button m_remove;
		private TextBox m_name;
		private TextBox m_command;
		private TextBox m_parameters;
		private TextBox m_workingDirectory;
		private TextBox m_icon;
		private NumericUpDown m_iconIndex;
		private CheckBox m_showInToolbar;

		private CustomTools tools
		{
			get { return Program.settings.customTools; }
		}

		public CustomToolsSetings()
			: base("Custom tools")
		{
			AddList();
			AddButton("Add", delegate
			{
				// FillList drops the current item without storing it, so the rows must be written
				// into the previous tool first.
				StoreCurrent();
				Tool tool = new Tool { name = "New tool" };
				tools.Add(tool);
				FillList(tools, tool);
			});
			m_remove = AddButton("Remove", delegate
			{
				// Remove is enabled only while a tool is selected. Any unsaved row edits of the
				// removed tool are discarded.
				tools.Remove((Tool)m_list.SelectedItem);
				FillList(tools, null);
			});
			m_name = AddRow("Name:", new TextBox());
			m_command = AddPathRow("Command:", false);
			m_parameters = AddRow("Parameters:", new TextBox());
			m_workingDirectory = AddPathRow("Working folder:", true);
			m_icon = AddPathRow("Icon file (empty: command's):", false);
			// Minimum stays at 0, so a tool's iconIndex must lie in 0..9999 for LoadItem to show
			// it.
			m_iconIndex = AddRow("Icon index:", new NumericUpDown { Maximum = 9999 });
			m_showInToolbar = AddRow(null, new CheckBox { Text = "Show in toolbar" });
		}

		protected override string ItemText(object item)
		{
			return ((Tool)item).name;
		}

		protected override void LoadItem(object item)
		{
			// With nothing selected, the rows show the defaults of a fresh Tool.
			Tool tool = (Tool)item ?? new Tool();
			m_name.Text = tool.name;
			m_command.Text = tool.command;
			m_parameters.Text = tool.parameters;
			m_workingDirectory.Text = tool.workingDirectory;
			m_icon.Text = tool.iconSource == ToolIconSource.external ? tool.externalIconPath : "";
			m_iconIndex.Value = tool.iconIndex;
			m_showInToolbar.Checked = tool.showInToolbar;
			m_remove.Enabled = item != null;
		}

		protected override void StoreItem(object item)
		{
			Tool tool = (Tool)item;
			tool.name = m_name.Text;
			tool.command = m_command.Text;
			tool.parameters = m_parameters.Text;
			tool.workingDirectory = m_workingDirectory.Text;
			// An empty icon box means the command's own icon, and any text makes the icon
			// external. For example, clearing the box switches a tool back to buildIn.
			tool.iconSource = m_icon.Text.Length > 0 ? ToolIconSource.external : ToolIconSource.buildIn;
			tool.externalIconPath = m_icon.Text;
			tool.iconIndex = (int)m_iconIndex.Value;
			tool.showInToolbar = m_showInToolbar.Checked;
		}

		public override void OnDisplayed()
		{
			// Keeps the selection from an earlier showing; the first time, FillList picks the
			// first tool.
			FillList(tools, m_list.SelectedItem);
		}

		public override void OnClosing()
		{
			StoreCurrent();
			tools.Save();
		}
	}
}
