using System;
using System.Windows.Forms;

namespace GALRALIX.X3E.CatManager
{
	/// <summary>
	/// Asks for a name; the validator throws to reject it.
	/// </summary>
	internal class NameDialog : RowDialog
	{
		Label m_label;
		TextBox m_edit;
		Action<string> m_validator;

		/// <summary>
		/// This is the live text of the edit box, so it is meaningful only after the dialog has
		/// closed with OK.
		/// </summary>
		public string value
		{
			get { return m_edit.Text; }
		}

		public NameDialog()
		{
			m_label = AddRow(null, new Label { AutoSize = true });
			m_edit = AddRow(null, new TextBox());
		}

		public DialogResult ShowDialog(IWin32Window owner, string title, string label, string value, Action<string> validator)
		{
			Text = title;
			m_label.Text = label;
			m_edit.Text = value;
			m_validator = validator;
			return ShowDialog(owner);
		}

		/// <summary>
		/// With no validator, any text, including an empty string, is accepted.
		/// </summary>
		protected override void OnOK()
		{
			if(m_validator != null)
				m_validator(m_edit.Text);
		}
	}
}
