/*
 * Two modal dialogs that edit a ship's turret or a turret's weapon in place, plus DialogButtons,
 * which builds both forms' rows and OK/Cancel buttons. Each dialog is opened through its own
 * ShowDialog overload, which stores the object and copies its fields into the edits. OK_Click
 * checks the input, writes the values back only if the checks pass, and then sets DialogResult to
 * close the form. Cancel leaves the object untouched.
 */
using System;
using System.Windows.Forms;

using GALRALIX.X3E.TObjects;

namespace GALRALIX.X3E.TFileEditor.Ships
{
	/// <summary>
	/// Edits a ship's turret in place: position, cockpit (TCockpits entry), model file and scene node.
	/// </summary>
	internal class TurretEdit : Form
	{
		private ComboBox m_position = new ComboBox();
		private ComboBox m_cockpit = new ComboBox();
		private TextBox m_model = new TextBox();
		private NumericUpDown m_node = new NumericUpDown();
		private TShip m_ship;
		private TShip.Turret m_turret;

		public TurretEdit()
		{
			Text = "Turret";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = MaximizeBox = ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			m_position.DropDownStyle = ComboBoxStyle.DropDownList;
			m_position.Items.AddRange(Enum.GetNames(typeof(TShip.TurretPosition)));
			// The range -1 to int.MaxValue bounds what the Value assignment in ShowDialog accepts
			// for the scene node.
			m_node.Minimum = -1;
			m_node.Maximum = int.MaxValue;
			DialogButtons.Layout(this, new string[] { "Position:", "Cockpit:", "Model file:", "Scene node:" },
				new Control[] { m_position, m_cockpit, m_model, m_node }, new EventHandler(OK_Click));
		}

		public DialogResult ShowDialog(IWin32Window owner, IX3Editor editor, TShip ship, TShip.Turret turret)
		{
			m_ship = ship;
			m_turret = turret;
			// Cockpit IDs fill the combo in list order, so an item's position equals the cockpit
			// index. Without a cockpit file the list stays empty and cockpits can only be typed as
			// numbers.
			TObjectList<TCockpit> cockpits = editor.typeFiles.SafeGetFile<TCockpit>(TObjectType.Cockpit);
			if (cockpits != null)
			{
				foreach (TCockpit c in cockpits)
				{
					m_cockpit.Items.Add(c.id);
				}
			}
			m_position.SelectedItem = turret.position.ToString();
			// An index inside the list shows that cockpit's ID, e.g. 2 shows the third ID;
			// otherwise, such as for -1, the number itself is shown as text.
			m_cockpit.Text = turret.cockpitIndex >= 0 && turret.cockpitIndex < m_cockpit.Items.Count ? (string)m_cockpit.Items[turret.cockpitIndex] : turret.cockpitIndex.ToString();
			m_model.Text = turret.modelFile;
			m_node.Value = turret.sceneNodeIndex;
			m_position.Enabled = m_cockpit.Enabled = (ship.turrets.Contains(turret) ? ship.turrets.IndexOf(turret) : ship.turrets.Count) != 0; // the file holds no position or cockpit for the first turret (a new one is added last)
			return ShowDialog(owner);
		}

		private void OK_Click(object sender, EventArgs e)
		{
			// The position combo holds the enum names, so the selected name parses back to its
			// enum value.
			TShip.TurretPosition position = (TShip.TurretPosition)Enum.Parse(typeof(TShip.TurretPosition), (string)m_position.SelectedItem);
			// The text is first looked up as a cockpit ID, which gives its index. Failing that, it
			// must parse as an integer, e.g. "5" gives index 5 even if the list is shorter.
			int cockpit = m_cockpit.Items.IndexOf(m_cockpit.Text);
			if (cockpit < 0 && !int.TryParse(m_cockpit.Text, out cockpit))
			{
				MessageBox.Show(this, "Cockpit must be a TCockpits ID or index.", Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return;
			}
			// Two turrets may not share a position, except None, which any number of turrets can
			// have; the edited turret itself is skipped.
			foreach (TShip.Turret t in m_ship.turrets)
			{
				if (t != m_turret && t.position == position && position != TShip.TurretPosition.None)
				{
					MessageBox.Show(this, string.Format("The ship already has a turret at position '{0}'.", position), Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					return;
				}
			}
			// The fields are written only after every check has passed, so a rejected OK leaves
			// the turret unchanged.
			m_turret.position = position;
			m_turret.cockpitIndex = cockpit;
			m_turret.modelFile = m_model.Text;
			m_turret.sceneNodeIndex = (int)m_node.Value;
			DialogResult = DialogResult.OK;
		}
	}

	/// <summary>
	/// Edits a turret's weapon in place.
	/// </summary>
	internal class WeaponEdit : Form
	{
		private NumericUpDown m_lasers = new NumericUpDown();
		private TextBox m_model1 = new TextBox();
		private NumericUpDown m_node1 = new NumericUpDown();
		private TextBox m_model2 = new TextBox();
		private NumericUpDown m_node2 = new NumericUpDown();
		private TShip.Weapon m_weapon;

		public WeaponEdit()
		{
			Text = "Weapon";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = MaximizeBox = ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			foreach (NumericUpDown n in new NumericUpDown[] { m_lasers, m_node1, m_node2 })
			{
				n.Minimum = -1;
				n.Maximum = int.MaxValue;
			}
			// Unlike the two scene nodes, the laser count may not go below 0.
			m_lasers.Minimum = 0;
			DialogButtons.Layout(this, new string[] { "Number of lasers:", "Model 1:", "Scene node 1:", "Model 2:", "Scene node 2:" },
				new Control[] { m_lasers, m_model1, m_node1, m_model2, m_node2 }, new EventHandler(OK_Click));
		}

		public DialogResult ShowDialog(IWin32Window owner, TShip.Weapon weapon)
		{
			m_weapon = weapon;
			m_lasers.Value = weapon.numLasers;
			m_model1.Text = weapon.modelName1;
			m_node1.Value = weapon.sceneNode1;
			m_model2.Text = weapon.modelName2;
			m_node2.Value = weapon.sceneNode2;
			return ShowDialog(owner);
		}

		private void OK_Click(object sender, EventArgs e)
		{
			// The values are written without further checks; the spin box ranges are their only
			// limits.
			m_weapon.numLasers = (int)m_lasers.Value;
			m_weapon.modelName1 = m_model1.Text;
			m_weapon.sceneNode1 = (int)m_node1.Value;
			m_weapon.modelName2 = m_model2.Text;
			m_weapon.sceneNode2 = (int)m_node2.Value;
			DialogResult = DialogResult.OK;
		}
	}

	/// <summary>
	/// Lays out the two dialogs above: a caption and an edit per row, then OK and Cancel.
	/// </summary>
	static class DialogButtons
	{
		/// <summary>
		/// Row i holds captions[i] and edits[i], so both arrays must be the same length and in the
		/// same order. The buttons go in the right column of the row after the last edit.
		/// </summary>
		public static void Layout(Form form, string[] captions, Control[] edits, EventHandler ok)
		{
			TableLayoutPanel table = new TableLayoutPanel();
			table.ColumnCount = 2;
			table.AutoSize = true;
			table.Dock = DockStyle.Fill;
			table.Padding = new Padding(6);
			for (int i = 0; i < captions.Length; i++)
			{
				Label l = new Label();
				l.Text = captions[i];
				l.AutoSize = true;
				l.Anchor = AnchorStyles.Left;
				edits[i].Width = 220;
				table.Controls.Add(l, 0, i);
				table.Controls.Add(edits[i], 1, i);
			}
			Button okButton = new Button();
			Button cancelButton = new Button();
			okButton.Text = "OK";
			cancelButton.Text = "Cancel";
			cancelButton.DialogResult = DialogResult.Cancel;
			// OK gets no DialogResult of its own; the form's handler sets it, so a failed check
			// keeps the dialog open.
			okButton.Click += ok;
			FlowLayoutPanel buttons = new FlowLayoutPanel();
			buttons.FlowDirection = FlowDirection.RightToLeft;
			buttons.AutoSize = true;
			// In a right-to-left flow the first control added sits rightmost, so Cancel ends up to
			// the right of OK.
			buttons.Controls.Add(cancelButton);
			buttons.Controls.Add(okButton);
			table.Controls.Add(buttons, 1, captions.Length);
			form.Controls.Add(table);
			form.AcceptButton = okButton;
			form.CancelButton = cancelButton;
			form.AutoSize = true;
			form.AutoSizeMode = AutoSizeMode.GrowAndShrink;
		}
	}
}
