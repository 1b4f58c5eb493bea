/*
 * A modal dialog that collects a name and a value for a new emitter property and checks them
 * before it closes with OK. The caller shows it through the ShowDialog overload that takes the
 * emitter, and then reads createdProperty. The dialog does not add the property to the emitter
 * itself.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GALRALIX.X3E.EffectEditor
{
	/// <summary>
	/// Asks for the name and value of a new dynamic property of an emitter.
	/// </summary>
	internal class NewDynamicPropertyEdit : Form
	{
		// characters that end a token in the particle file
		static readonly char[] SEPARATORS = { ' ', '\t', ';', ':', '/', '{', '}' };

		TextBox m_name = new TextBox();
		TextBox m_value = new TextBox();
		ParticleEmitter m_emitter;

		public ParticleEmitter.Property createdProperty { get; private set; }

		public NewDynamicPropertyEdit()
		{
			Text = "New dynamic property";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = MaximizeBox = ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(300, 100);

			Button ok = new Button { Text = "OK", Location = new Point(130, 68) };
			Button cancel = new Button { Text = "Cancel", Location = new Point(215, 68), DialogResult = DialogResult.Cancel };
			ok.Click += OnOK;
			Controls.AddRange(new Control[] {
				new Label { Text = "Name:", Location = new Point(10, 13), AutoSize = true }, m_name,
				new Label { Text = "Value:", Location = new Point(10, 41), AutoSize = true }, m_value, ok, cancel });
			m_name.SetBounds(70, 10, 220, 20);
			m_value.SetBounds(70, 38, 220, 20);
			AcceptButton = ok;
			CancelButton = cancel;
		}

		/// <summary>
		/// Use this overload: OnOK looks up m_emitter.properties, so the emitter must be set before
		/// OK is pressed.
		/// </summary>
		public DialogResult ShowDialog(IWin32Window owner, ParticleEmitter emitter)
		{
			m_emitter = emitter;
			return ShowDialog(owner);
		}

		void OnOK(object sender, EventArgs e)
		{
			// Surrounding blanks are trimmed before the checks, so "  size " is checked and stored
			// as "size".
			string name = m_name.Text.Trim(), value = m_value.Text.Trim();
			string error = null;
			// The checks run in this order and only the first failure is reported. A value such as
			// "a b" fails because it contains a space.
			if (name.Length == 0 || name.IndexOfAny(SEPARATORS) >= 0)
				error = "The name must be one word without ; : / { }.";
			else if (m_emitter.properties.ContainsKey(name))
				error = string.Format("The emitter already has a property '{0}'.", name);
			else if (value.Length == 0 || value.IndexOfAny(SEPARATORS) >= 0)
				error = "The value must be one word without ; : / { }.";

			if (error != null)
			{
				MessageBox.Show(this, error, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				// Returning without setting DialogResult keeps the dialog open so the input can be
				// corrected.
				return;
			}
			createdProperty = new ParticleEmitter.Property { name = name, value = value };
			// Setting DialogResult closes the modal dialog and makes ShowDialog return OK.
			DialogResult = DialogResult.OK;
		}
	}
}
